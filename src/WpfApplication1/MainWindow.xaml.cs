using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using System.Xml.Serialization;
using FeedForwardANN;
using SampleSet;

namespace WpfApplication1
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private static Action EmptyDelegate = delegate() { };

        public MainWindow()
        {
            InitializeComponent();

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            outputBox.Document.Blocks.Clear();
            QuickPropTraining q = new QuickPropTraining();

            bool print = true;
            // Runs all iterations on the UI thread, so the window freezes until training ends.
            q.Training1();
            if (print)
                outputBox.AppendText("iter: " + q.iIter + "  min stop-set errors: " + q.minErrors + "  test-set errors: " + q.errorsStopSet);

        }

    }
}
