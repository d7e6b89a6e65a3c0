using System.Collections.Generic;
using System.Xml.Serialization;

namespace FeedForwardANN
{
    /// <summary>
    /// A node reads its inputs from y by the cFrom indices and writes to y at yIndexOut. Its
    /// weights are the range wL..wH in wf.
    /// </summary>
    public interface INeuron
    {
        #region Weight collection

        /// <summary>
        /// wf index to first weight
        /// </summary>
        int wL { get; set; }


        /// <summary>
        /// wf index to last weight
        /// </summary>
        int wH { get; set; }


        /// <summary>
        /// Indices to weights of this node
        /// </summary>
        /// <returns></returns>
        IEnumerable<int> wfIndexNeuron();
        #endregion


        #region Connected nodes
        /// <summary>
        /// Upper bound for the cFrom entries.
        /// </summary>
        int cFromH { get; set; }

        /// <summary>
        /// IndexValues to input nodes
        /// </summary>
        int[] cFrom { get; set; }


        /// <summary>
        /// This enumerator returns the index numbers of the inputnodes of this node
        /// </summary>
        /// <returns></returns>
        IEnumerable<int> cFromIndex();

        /// <summary>
        ///   contains the result of computation
        /// </summary>
        /// 
        int yIndexOut { get; set; }

        /// <summary>
        ///    do your computations
        /// </summary>
        /// <param name="wf"></param>
        /// <param name="y"></param>
        /// 
        void ComputeOutput(ref double[] wf, ref double[] y);    
        #endregion

        #region Gradient backward
        /// <summary>
        ///   Compute the gradient of error - dEdw - with respect to the weights for this node
        ///  &amp; compute the gradient of the error with respect to the weights of the input nodes.
        ///   This is: dEdy(of this node)  and dEdw (for this node)
        /// </summary>
        /// <param name="wf">weight array</param>
        /// <param name="y"> node values</param>
        /// <param name="dEdy">gradient wrt node values</param>
        /// <param name="dEdwf">gradient wrt weights</param>
        void ComputeGradientBackward(ref double[] wf, ref double[] y, ref double[] dEdy, ref double[] dEdwf);
        #endregion
    }
}
