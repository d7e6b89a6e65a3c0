using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading.Tasks;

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

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            outputBox.Document.Blocks.Clear();
            QuickPropTraining q = new QuickPropTraining();

            bool print = true;
            // Trains off the UI thread, so the window stays responsive and shows the cleared box.
            await Task.Run(() => q.Training1());
            if (print)
                outputBox.AppendText("iter: " + q.iIter + "  min stop-set errors: " + q.minErrors + "  test-set errors: " + q.errorsStopSet);

        }

    }
}
