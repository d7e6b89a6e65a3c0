using System.Linq;
using SampleSet;

namespace FeedForwardANN
{
    /// <summary>
    /// Contract for quickprop training. dEdwOld and deltawOld carry state from one iteration to the
    /// next and must be as long as the network's weights.
    /// </summary>
    public interface IQuickPropTraining
    {
        FeedForwardNetwork ffNet { get; set; }

        /// <summary>
        /// gradient wrt to weights from previous training iteration
        /// </summary>
        double[] dEdwOld { get; set; }

        /// <summary>   
        /// weight change of last training
        /// </summary>
        double[] deltawOld { get; set; }
       
        double stepOld { get; set; }

        /// <summary>
        /// Must run before AdaptWeightsQuickPropStep so there is history to use.
        /// </summary>
        void GradientFirstStep(double gradStart = 0.1);
        void AdaptWeightsQuickPropStep();

        void ComputeGradient(ISampleSet learningSet, FeedForwardNetwork ffNet);

        int ComputeScoreSet(ISampleSet testSet, FeedForwardNetwork ffNet);

        bool ContinueTraining(int iIter);
        bool ContinueTrainingWithStopSet(int iIter, int errorStopSet, int MaxIterationsNoImprovement = 100);

        void Training1();      

    }
}
