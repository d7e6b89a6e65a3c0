/*
 * Multiplies its inputs. Going backward, each input's gradient gets the outgoing gradient times
 * the product of all the other inputs.
 */
using System.Xml.Serialization;


namespace FeedForwardANN
{
    public class ProductNeuron : Neuron
    {

        public override void ComputeOutput(ref double[] wf, ref double[] y)
        {
            double tmp = 1;
            foreach (int n in cFromIndex())
                tmp *= y[cFrom[n]];
            y[yIndexOut] = tmp;
        }

        public override void ComputeGradientBackward(ref double[] wf, ref double[] y, ref double[] dEdy, ref double[] dEdwf)
        {
            int i;
            double dedz = dEdy[yIndexOut];
            foreach (int n in cFromIndex())
            {
                i = cFrom[n];
                double tmp = 1;

                // Multiplying the other inputs, rather than dividing the total by this one, means
                // a zero input causes no division; inputs 2, 3, 4 give partials 12, 8, 6.
                foreach (int n2 in cFromIndex())
                    if (n != n2)
                        tmp *= y[cFrom[n2]];
                dEdy[i] += dedz * tmp;


            }
        }
    }
}
