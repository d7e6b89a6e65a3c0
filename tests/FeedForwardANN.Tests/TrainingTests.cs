using Xunit;

namespace FeedForwardANN.Tests
{
    public class TrainingTests
    {
        [Fact]
        public void Training1LearnsXorWithinSomeRuns()
        {
            // Training1 starts from unseeded random weights and succeeds in only part of the runs.
            bool learned = false;
            for (int run = 0; run < 50 && !learned; run++)
            {
                var q = new QuickPropTraining();
                q.Training1();
                Assert.Equal(800, q.iIter);
                learned = q.errorsStopSet == 0;
            }
            Assert.True(learned);
        }

        [Fact]
        public void AdaptWeightsQuickPropStepTakesEachBranch()
        {
            var q = new QuickPropTraining { ffNet = new OneLayerNetwork(3, 1) };
            q.ffNet.wf = new[] { 2.0, 0, 0, 0 };
            q.ffNet.dEdwf = new[] { 0.5, 0.9, 0.5, 0.5 };
            q.deltawOld = new[] { 0, -0.1, -0.1, 0.1 };
            q.dEdwOld = new[] { 0, 1.0, 1.0, -1.0 };

            q.AdaptWeightsQuickPropStep();

            // No last step: a gradient step on the gradient plus decay.
            Assert.Equal(2.0 - 0.1 * 0.5002, q.ffNet.wf[0], 12);
            Assert.Equal(0.5002, q.dEdwOld[0], 12);
            // Gradient not shrunk enough: gradient step plus the last step again.
            Assert.Equal(-0.09 - 0.1, q.ffNet.wf[1], 12);
            // Secant step: 0.5 * -0.1 / (1 - 0.5), plus the gradient step.
            Assert.Equal(-0.05 - 0.1, q.ffNet.wf[2], 12);
            // Positive last step and a gradient that changed sign: secant step only.
            Assert.Equal(0.5 * 0.1 / (-1.0 - 0.5), q.ffNet.wf[3], 12);
            Assert.Equal(q.ffNet.wf[3], q.deltawOld[3], 12);
        }

        [Fact]
        public void StopCriteriaEndAtMaxIterationsAndWithoutImprovement()
        {
            var q = new QuickPropTraining { nrMaxIterations = 10 };
            Assert.True(q.ContinueTraining(9));
            Assert.False(q.ContinueTraining(10));

            Assert.True(q.ContinueTrainingWithStopSet(1, 2, 3));
            Assert.True(q.ContinueTrainingWithStopSet(4, 2, 3));
            Assert.False(q.ContinueTrainingWithStopSet(5, 2, 3));
            Assert.True(q.ContinueTrainingWithStopSet(6, 1, 3));
            Assert.True(q.ContinueTrainingWithStopSet(9, 1, 3));
            Assert.False(q.ContinueTrainingWithStopSet(11, 0, 3));
        }
    }
}
