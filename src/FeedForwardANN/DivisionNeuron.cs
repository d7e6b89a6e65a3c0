/*
 * Outputs a clamped reciprocal of its single input and passes back the gradient times -inv^2.
 * ComputeGradientBackward reads the inv that ComputeOutput cached, so the forward pass must run
 * first on the same sample.
 */
using System;
using System.Xml.Serialization;

namespace FeedForwardANN
{
    /// <summary>
    ///  Computes 1/y
    /// </summary>
    public class DivisionNeuron : Neuron
    {
        private double inv;

        public override void ComputeOutput(ref double[] wf, ref double[] y)
        {
            inv = y[cFrom[0]];
            // Inputs smaller than 0.1 in magnitude give ±10, and an input of exactly 0 gives 0
            // because Math.Sign(0) is 0.
            if (Math.Abs(inv) < 0.1)
                inv = 10 * Math.Sign(inv); // inverse between -10 and 10
            else
                inv = 1 / inv;

            y[yIndexOut] = inv;
        }

        public override void ComputeGradientBackward(ref double[] wf, ref double[] y, ref double[] dEdy, ref double[] dEdwf)
        {
            // inner gradient: dinv/dx = -1/x^2 = -inv^2
            double dedz = dEdy[yIndexOut];
            dEdy[cFrom[0]] -= dedz * inv * inv;
        }
    }
}
