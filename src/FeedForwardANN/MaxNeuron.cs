/*
 * Outputs the largest of its inputs and gives the whole incoming gradient to the winning node
 * only. iMax is cached in ComputeOutput, so the backward pass must follow the forward pass on the
 * same sample.
 */
using System.Xml.Serialization;

namespace FeedForwardANN
{
    /// <summary>
    ///     Computes the maximum
    /// </summary>
    public class MaxNeuron : Neuron
    {
        private int iMax;
        public override void ComputeOutput(ref double[] wf, ref double[] y)
        {
            iMax = cFrom[ 0];  
            foreach(int n in cFromIndex())
                if (y[cFrom[n]] > y[iMax])
                    iMax = cFrom[n];

            y[yIndexOut] = y[iMax];
        }

        public override void ComputeGradientBackward(ref double[] wf, ref double[] y, ref double[] dEdy, ref double[] dEdwf)
        {
            double dedz = dEdy[yIndexOut];
            dEdy[iMax] += dedz;
        }
    }
}
