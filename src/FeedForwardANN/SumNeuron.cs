/*
 * Adds its inputs. Going backward, each input gets the outgoing gradient unchanged because every
 * partial derivative is 1, and += accumulates it when a node feeds several consumers.
 */
using System.Xml.Serialization;

namespace FeedForwardANN
{
    public class SumNeuron : Neuron
    {
        public override void ComputeOutput(ref double[] wf, ref double[] y)
        {
            double tmp = 0;
            foreach (int n in cFromIndex())
                tmp += y[cFrom[n]];
            y[yIndexOut] = tmp;
        }

        public override void ComputeGradientBackward(ref double[] wf, ref double[] y, ref double[] dEdy, ref double[] dEdwf)
        {
            double dedz = dEdy[yIndexOut];
            foreach (int n in cFromIndex())
                dEdy[cFrom[n]] += dedz;
        }
    }
}
