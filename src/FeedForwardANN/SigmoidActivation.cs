using System.Linq;
using System.Xml.Serialization;


namespace FeedForwardANN
{
    /// <summary>
    ///   Activation function is sigmoid: y(-inf) = 0, y(0) = 0.5, y(+inf) = 1 
    ///   Weights wf are not used.
    /// </summary>
    public class SigmoidActivation : Neuron
    {
        /// <summary>
        /// Only the first input cFrom[0] is read; any further connections are ignored.
        /// </summary>
        public override void ComputeOutput(ref double[] wf, ref double[] y)
        {
            int x1Index = cFrom[0];
            y[yIndexOut] = SigmoidFunction(y[x1Index]);
        }

        /// <summary>
        /// Uses the stored output: dy/dx = y*(1-y), so y = 0.5 gives a factor of 0.25.
        /// </summary>
        public override void ComputeGradientBackward(ref double[] wf, ref double[] y, ref double[] dEdy, ref double[] dEdwf)
        {
            // dEdy(out) is known and computed backward from next layer nodes.
            double dEdx = dEdy[yIndexOut] * y[yIndexOut] * (1 - y[yIndexOut]);
            int x1Index = cFrom[0];
            // x1 is input to this neuron and it is also output from the lower neuron layer
            dEdy[x1Index] += dEdx;
        }

    }
}
