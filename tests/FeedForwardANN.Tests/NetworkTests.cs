/*
 * Checks that each topology lays out its weights and connections as expected, that computed
 * gradients match central differences of the mean output error, and how the outputs are read back
 * as classes. Error runs the feed-forward pass sample by sample and scores the outputs.
 * AssertFiniteDifferenceGradient nudges each weight in wf and compares against the dEdwf that a
 * gradient computation has already filled, so a test must compute the gradient before calling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FeedForwardANN;
using SampleSet;
using Xunit;

namespace FeedForwardANN.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// Mean over the samples of half the squared error against a one-hot target.
        /// </summary>
        static double Error(FeedForwardNetwork net, List<Sample> samples)
        {
            double e = 0;
            foreach (Sample s in samples)
            {
                net.ComputeNetworkFeedForward(s);
                foreach (int n in net.yIndexOutputNeurons())
                {
                    // Output n stands for class n − oL, so its target is 1 only for the labelled
                    // class and 0 for every other output.
                    double d = net.y[n] - (n - net.oL == s.label ? 1 : 0);
                    e += 0.5 * d * d;
                }
            }
            return e / samples.Count;
        }

        /// <summary>
        /// Compares the gradient left in dEdwf with central differences of Error.
        /// </summary>
        static void AssertFiniteDifferenceGradient(FeedForwardNetwork net, List<Sample> samples)
        {
            // The central difference (E(w+h) − E(w−h)) / 2h has error of order h², which stays
            // well inside the six decimal places checked below.
            const double h = 1e-6;
            // The loop runs to wH inclusive because wH is the last index of wf, not its length.
            for (int n = 0; n <= net.wH; n++)
            {
                double w = net.wf[n];
                net.wf[n] = w + h;
                double ePlus = Error(net, samples);
                net.wf[n] = w - h;
                double eMinus = Error(net, samples);
                // The weight is restored before the next one is nudged, so that every derivative
                // is taken at the same point.
                net.wf[n] = w;
                Assert.Equal((ePlus - eMinus) / (2 * h), net.dEdwf[n], 6);
            }
        }

        static int[][] Connections(FeedForwardNetwork net)
        {
            return net.Neurons.Select(n => n.cFrom).ToArray();
        }

        [Fact]
        public void TopologiesGiveTheWeightsAndConnectionsOfTheirLayout()
        {
            var oneLayer = new OneLayerNetwork(3, 2);
            // Two outputs each read three inputs and have one extra weight, giving 2·4 = 8
            // weights, which is last index 7.
            Assert.Equal(7, oneLayer.wH);
            Assert.Equal(new[] { new[] { 0, 1, 2 }, new[] { 0, 1, 2 } }, Connections(oneLayer));

            var cascade = new CascadeNetwork(2, 2, 2);
            // Adding up the connections gives 2 + 3 + 4 + 4 = 13, plus one extra weight per
            // neuron, so 17 weights with last index 16.
            Assert.Equal(16, cascade.wH);
            Assert.Equal(new[] { new[] { 0, 1 }, new[] { 0, 1, 2 }, new[] { 0, 1, 2, 3 }, new[] { 0, 1, 2, 3 } },
                Connections(cascade));

            var full = new FullyConnectedOneHiddenLayerNetwork(3, 2, 2);
            Assert.Equal(13, full.wH);
            Assert.Equal(new[] { new[] { 0, 1, 2 }, new[] { 0, 1, 2 }, new[] { 3, 4 }, new[] { 3, 4 } }, Connections(full));

            // The neurons' weight ranges follow one another and fill wf.
            foreach (FeedForwardNetwork net in new FeedForwardNetwork[] { oneLayer, cascade, full })
            {
                int next = 0;
                foreach (Neuron n in net.Neurons)
                {
                    Assert.Equal(next, n.wL);
                    // cFromH is the last index of cFrom, so each neuron owns one weight per
                    // connection plus one, starting at wL.
                    Assert.Equal(n.wL + n.cFromH + 1, n.wH);
                    next = n.wH + 1;
                }
                Assert.Equal(net.wH, next - 1);
            }
        }

        [Fact]
        public void ComputeGradientMatchesFiniteDifferenceOfMeanError()
        {
            var net = new CascadeNetwork(2, 2, 2);
            net.InitRandomWf(2.0);
            var set = new XOrSampleSet();

            // This fills net.dEdwf for the whole set, which the check compares against the mean
            // error over set.samples.
            new QuickPropTraining().ComputeGradient(set, net);

            AssertFiniteDifferenceGradient(net, set.samples);
        }

        [Fact]
        public void BestClassDeltaOutputAndIndexerReadTheOutputs()
        {
            var net = new OneLayerNetwork(2, 3);
            net.y[2] = 0.2; net.y[3] = 0.7; net.y[4] = 0.5;
            // Outputs sit at y[2..4], so the largest, 0.7 at y[3], is class 1. DeltaOutput is its
            // lead over the runner-up, 0.7 − 0.5 = 0.2, and the indexer takes a class number, so
            // net[2] is y[4].
            Assert.Equal(1, net.BestClass());
            Assert.Equal(0.2, net.DeltaOutput(), 12);
            Assert.Equal(0.5, net[2]);

            // The best output is the first one, so the runner-up is sought among the others.
            net.y[2] = 0.9; net.y[3] = 0.1; net.y[4] = 0.3;
            Assert.Equal(0, net.BestClass());
            // Here the lead is 0.9 − 0.3 = 0.6.
            Assert.Equal(0.6, net.DeltaOutput(), 12);

            // A tie keeps the lowest class.
            net.y[4] = 0.9;
            Assert.Equal(0, net.BestClass());
            Assert.Equal(0, net.DeltaOutput());
        }

        /// <summary>
        /// Inputs 0,1; linear hidden units 2 (wf 0..2) and 3 (wf 3..5); the neuron under test is
        /// output 4 (wf 8..10) reading 2 and 3; linear output 5 (wf 6..7) also reads 2.
        /// </summary>
        [Theory]
        [InlineData(typeof(LinearNeuron), 1.145)]
        [InlineData(typeof(SigmoidNeuron), 0.7585964618789349)]
        [InlineData(typeof(SumNeuron), 2.45)]
        [InlineData(typeof(ProductNeuron), 1.225)]
        [InlineData(typeof(MaxNeuron), 1.75)]
        [InlineData(typeof(DivisionNeuron), 0.5714285714285714)]
        [InlineData(typeof(SigmoidActivation), 0.8519528019683106)]
        public void NeuronKindGivesItsOutputAndGradient(Type kind, double expected)
        {
            var net = new FeedForwardNetwork();
            net.SetNetworkDimensions(2, 2, 2);
            net.wH = 10;
            // wf[wL] is a constant term, followed by one weight per input. This gives y2 = 0.5 +
            // 0.25·1 + 0.5·2 = 1.75 and y3 = 0.1 − 0.2·1 + 0.4·2 = 0.7. The linear case then gives
            // 0.2 + 0.7·1.75 − 0.4·0.7 = 1.145.
            net.wf = new[] { 0.5, 0.25, 0.5, 0.1, -0.2, 0.4, 0.3, -0.6, 0.2, 0.7, -0.4 };
            Neuron tested = (Neuron)Activator.CreateInstance(kind);
            net.Neurons = new List<Neuron>
            {
                Connected(new LinearNeuron(), 2, 0, 0, 1),
                Connected(new LinearNeuron(), 3, 3, 0, 1),
                Connected(tested, 4, 8, 2, 3),
                Connected(new LinearNeuron(), 5, 6, 2)
            };
            var sample = new Sample { xH = 1, label = 0, x = new float[] { 1, 2 } };

            net.ComputeNetworkFeedForward(sample);
            Assert.Equal(expected, net.y[4], 9);

            // The backward pass leaves dEdwf for this one sample, matching the single-sample Error
            // used by the check.
            net.ComputeNetworkGradientBackward(sample.label, true);
            AssertFiniteDifferenceGradient(net, new List<Sample> { sample });
        }

        static Neuron Connected(Neuron n, int yIndexOut, int wL, params int[] cFrom)
        {
            n.yIndexOut = yIndexOut;
            n.cFromH = cFrom.Length - 1;
            n.cFrom = cFrom;
            n.wL = wL;
            // wH is set to wL + number of connections, the same layout that the topology test
            // checks.
            n.wH = wL + cFrom.Length;
            return n;
        }

        [Fact]
        public void DivisionNeuronClampsInputsBelowOneTenth()
        {
            var n = new DivisionNeuron { yIndexOut = 1, cFromH = 0 };
            double[] wf = new double[0];
            double[] y = { -0.05, 0 };
            // The one input of −0.05 is raised in size to −0.1 with its sign kept, so the output
            // is 1 / −0.1 = −10.
            n.ComputeOutput(ref wf, ref y);
            Assert.Equal(-10, y[1]);
        }
    }
}
