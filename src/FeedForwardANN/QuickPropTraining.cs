/*
 * Trains a feed-forward network by batch QuickProp. Each iteration, ComputeGradient runs every
 * learning sample forward and backward and averages the summed weight gradients. The first
 * iteration then takes a plain gradient step and later ones a QuickProp step, and both leave each
 * weight's last change and gradient in deltawOld and dEdwOld for the next iteration.
 * ComputeScoreSet then counts the misclassified stop-set samples. InitTraining1 builds the network
 * and the sample sets, so it must run before TrainingStep.
 */
using System.Linq;
using System.Diagnostics;


namespace FeedForwardANN
{
    public class QuickPropTraining : IQuickPropTraining
    {
        private FeedForwardNetwork _ffNet;
        /// <summary>
        /// Assigning a network also allocates zeroed history arrays of wH+1 entries.
        /// </summary>
        public FeedForwardNetwork ffNet
        {
            get
            {
                return _ffNet;
            }
            set
            {
                _ffNet = value;
                dEdwOld = new double[_ffNet.wH + 1];
                deltawOld = new double[_ffNet.wH + 1];

            }
        }


        private double gradNorm;
        private double wNorm;
        private double de;

        public int nrMaxIterations { get; set; }
        public int nrSamples { get; set; }

        /// <summary>
        ///  Training parameters of quickprop
        /// </summary>
        public double[] quickpropParameters;

        private double cMu = 1.0;               // Mu : factor for the last weight change
        /// <summary>
        /// If the new slope is still at least this fraction of the old one, the step repeats the
        /// previous change scaled by cMu instead of using the secant estimate.
        /// </summary>
        private double cShrink = 0.8;
        /// <summary>
        /// Weight decay: cDecay times the weight is added to each gradient before the step.
        /// </summary>
        private double cDecay = 0.0001;
        private double cEp = 0.1;

        public int iIter;
        /// <summary>
        /// State kept by ContinueTrainingWithStopSet; InitTraining1 does not reset it, so it
        /// carries over between runs on one instance.
        /// </summary>
        private int lastIterImprovement = 0;
        private int lastBestError = int.MaxValue;
        public int minErrors;
        public int errorsStopSet;

        /// <summary>
        /// weight change of last training
        /// </summary>
        public double stepOld { get; set; }
        public double step;

        /// <summary>   
        /// weight change of last training
        /// </summary>
        public double[] deltawOld { get; set; }
        /// <summary>
        /// gradient wrt to weights from previous training iteration
        /// </summary>
        public double[] dEdwOld { get; set; }

        public SampleSet.ISampleSet learningSet, testSet, stopSet;

        /// <summary>
        /// Exports the tunable constants so a caller can edit them and write them back with
        /// setQuickpropParameters; cEp is not among them.
        /// </summary>
        public void getQuickpropParameters()
        {
            quickpropParameters = new double[4];
            quickpropParameters[0] = cMu;
            quickpropParameters[1] = cShrink;
            quickpropParameters[2] = cDecay;
            quickpropParameters[3] = step;

        }

        /// <summary>
        /// Expects at least four values in the order that getQuickpropParameters writes them.
        /// </summary>
        public void setQuickpropParameters()
        {

            cMu = quickpropParameters[0];
            cShrink = quickpropParameters[1];
            cDecay = quickpropParameters[2];
            step = quickpropParameters[3];
        }

        /// <summary>
        ///   Compute some values for visual feedback:
        ///    gradNorm :  norm of gradient
        ///    wNorm  : weight norm
        ///    de  : correlation between gradients
        /// </summary>
        private void ComputeSomeStatisticsForVisualFeedback()
        {
            gradNorm = 0;
            wNorm = 0;
            de = 0;

            // iterate over weights (head node excluded
            foreach (int iWf in ffNet.wfIndexAll())
            {
                // gradNorm is a squared length with no square root, and wNorm ends as the mean
                // squared weight. de is negative when the last change still points downhill.
                gradNorm = gradNorm + ffNet.dEdwf[iWf] * ffNet.dEdwf[iWf];
                wNorm = wNorm + ffNet.wf[iWf] * ffNet.wf[iWf];
                de = de + ffNet.dEdwf[iWf] * deltawOld[iWf];
            }
            wNorm /= (ffNet.wH + 1);
        }

        public void GradientFirstStep(double gradStart = 0.1)
        {
            // ffNet -> dEdWOld -> weight update
            ComputeSomeStatisticsForVisualFeedback();

            foreach (int iWf in ffNet.wfIndexAll())
            {
                // dEdwf are summed over all trainingset
                deltawOld[iWf] = -ffNet.dEdwf[iWf] * gradStart;
                ffNet.wf[iWf] += deltawOld[iWf];
                dEdwOld[iWf] = ffNet.dEdwf[iWf];
            }
            stepOld = gradStart;
        }

        public void AdaptWeightsQuickPropStep()
        {
            // ffNet -> dEdWOld -> weight update
            ComputeSomeStatisticsForVisualFeedback();

            // iterate over weights (head node excluded)
            foreach (int iWf in ffNet.wfIndexAll())
            {
                double w = ffNet.wf[iWf];
                double deltawOld = this.deltawOld[iWf];
                double dEdwOld = this.dEdwOld[iWf];
                // Decay pulls each weight toward zero, and this decayed gradient is what gets
                // stored in dEdwOld below.
                double dEdw = ffNet.dEdwf[iWf] + cDecay * w;

                double deltaw = 0;
                // The gradient term is added only when the slope still points the way the last
                // move went. The step then either repeats that move or jumps to the parabola's
                // minimum. Example: deltawOld -0.1, dEdwOld 2, dEdw 1 gives a gradient term of
                // -0.1; since 1 < 1.6 the secant 1*-0.1/(2-1) adds another -0.1, so deltaw is
                // -0.2.
                if (deltawOld < 0)
                {
                    if (dEdw > 0) deltaw = -cEp * dEdw;
                    if (dEdw >= cShrink * dEdwOld)
                    {
                        deltaw += this.cMu * deltawOld;
                    }
                    else
                        deltaw += (dEdw * deltawOld) / (dEdwOld - dEdw);
                }
                else if (deltawOld > 0)
                {
                    if (dEdw < 0) deltaw = -cEp * dEdw;
                    if (dEdw <= cShrink * dEdwOld)
                        deltaw += this.cMu * deltawOld;
                    else
                        deltaw += (dEdw * deltawOld) / (dEdwOld - dEdw);
                }
                else // last weight change = 0
                    deltaw = -cEp * dEdw;

                ffNet.wf[iWf] = w + deltaw;
                this.deltawOld[iWf] = deltaw;
                this.dEdwOld[iWf] = dEdw;
            }
        }


        /// <summary>
        /// Turns the summed gradients into a per-sample mean. An empty set gives nrSamples 0 and
        /// makes every entry NaN or infinite.
        /// </summary>
        public void NormdEdw(ref FeedForwardNetwork ffNet, int nrSamples)
        {
            foreach (int iWf in ffNet.wfIndexAll())
            {
                ffNet.dEdwf[iWf] = ffNet.dEdwf[iWf] / nrSamples;
            }
        }

        public void ComputeGradient(SampleSet.ISampleSet learningSet, FeedForwardNetwork ffNet)
        {
            ffNet.ZerodEdw();
            nrSamples = 0;
            // propose: reset for each new score set
            learningSet.First();

            while (!learningSet.IsLastSample())
            {
                nrSamples++;
                SampleSet.Sample s;
                s = learningSet.GetNextSample();

                ffNet.ComputeNetworkFeedForward(s);
                ffNet.ComputeNetworkGradientBackward(s.label);
            }
            NormdEdw(ref ffNet, nrSamples);
        }

        public int ComputeScoreSet(SampleSet.ISampleSet testSet, FeedForwardNetwork ffNet)
        {
            testSet.First();
            int nrScored = 0;
            SampleSet.Sample s;
            int errorLabel = 0;

            while (!testSet.IsLastSample())
            {
                nrScored++;
                s = testSet.GetNextSample();
                ffNet.ComputeNetworkFeedForward(s);
                // A sample counts as an error when the network's best class differs from its
                // label. The return value is a count, not a rate.
                int currentLabel = ffNet.BestClass();

                if (s.label != currentLabel)
                    errorLabel++;
            }
            return errorLabel;
        }

        /// <summary>
        ///  Simple stopping criteria
        /// </summary>
        public bool ContinueTraining(int iIter)
        {
            // Training1 increments iIter after this check, so nrMaxIterations 800 gives exactly
            // 800 iterations.
            return iIter < nrMaxIterations;
        }


        /// <summary>
        ///  Stopping criteria: stop after nrMaxIterations or when the error on the stopping set
        ///  has not improved for more than MaxIterationsNoImprovement iterations
        /// </summary>
        public bool ContinueTrainingWithStopSet(int iIter, int errorStopSet, int MaxIterationsNoImprovement = 100)
        {

            // With the default 100, an improvement at iteration 10 keeps training through
            // iteration 110, and training stops at 111.
            if (iIter > nrMaxIterations)
                return false;
            else
                if (errorStopSet < lastBestError)
                {
                    lastBestError = errorStopSet;
                    lastIterImprovement = iIter;
                }
                else
                    if (iIter - lastIterImprovement > MaxIterationsNoImprovement)
                    return false;

            return true;
        }



        public void Training1()
        {
            // parameters
            InitTraining1();

            while (ContinueTraining(iIter))
            {
                iIter++;
                ComputeGradient(learningSet, ffNet);

                if (iIter == 1)
                {
                    GradientFirstStep(cEp);
                }
                else
                {
                    AdaptWeightsQuickPropStep();
                }
                errorsStopSet = ComputeScoreSet(stopSet, ffNet);
                if (errorsStopSet < minErrors)
                {
                    minErrors = errorsStopSet;
                    Debug.Write("+");
                }
                Debug.WriteLine("iter:" + iIter.ToString() + "  error: " + errorsStopSet.ToString());
            }
            // After the loop, errorsStopSet holds the test-set error count, and that is the value
            // the window shows.
            errorsStopSet = ComputeScoreSet(testSet, ffNet);
        }

        public void InitTraining1()
        {
            int  nrInput = 2, nrHidden = 2, nrOutput = 2;
            ffNet = new CascadeNetwork(nrInput, nrHidden, nrOutput);
            ffNet.InitRandomWf(.5);

            // Abbruch des Trainings nach maximal 800 Lernzyklen
            nrMaxIterations = 800;

            iIter = 0;

            // The three sets are separate instances of the same four XOR patterns, so all three
            // scores measure the training data.
            learningSet = new XOrSampleSet();
            testSet = new XOrSampleSet();
            stopSet = new XOrSampleSet();

            minErrors = int.MaxValue;

        }



        /// <summary>
        /// Runs one iteration of the Training1 loop without its debug output; InitTraining1 must
        /// have run first.
        /// </summary>
        public void TrainingStep()
        {

            if (ContinueTraining(iIter))
            {
                iIter++;
                ComputeGradient(learningSet, ffNet);

                if (iIter == 1)
                {
                    GradientFirstStep(cEp);
                }
                else
                {
                    AdaptWeightsQuickPropStep();
                }
                errorsStopSet = ComputeScoreSet(stopSet, ffNet);


                if (errorsStopSet < minErrors)
                {
                    minErrors = errorsStopSet;

                }
            }
        }
    }
}
