using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SampleSet;

namespace FeedForwardANN
{
    /// <summary>
    /// Nodes share one y array; the input, hidden and output index ranges are given by the L and H
    /// bounds.
    /// </summary>
    public interface IFeedForwardNetwork
    {
        #region Network Dimension
        /// <summary>
        /// Highest node index (including input and output nodes)
        /// </summary>
        /// 
        int yH { get; set; }

        /// <summary>
        /// Highest input node index
        /// </summary>
        /// 
        int xH { get; set; }


        /// <summary>
        /// Lowest hidden node index
        /// </summary>
        /// 
        int hL { get; }

        /// <summary>
        /// Highest hidden node index
        /// </summary>
        /// 
        int hH { get; set; }


        /// <summary>
        /// Lowest output node index
        /// </summary>
        /// 
        int oL { get; }

        /// <summary>
        /// Highest output node index
        /// </summary>
        /// 
        int oH { get; }

        /// <summary>
        /// Sets the node ranges from the counts; these must be set before the index enumerators are
        /// used.
        /// </summary>
        void SetNetworkDimensions(int nInput, int nHidden, int nOut);
        #endregion

        #region Node index functions

        IEnumerable<int> yIndexAll();

        IEnumerable<int> yIndexAllNotInputNeurons();

        IEnumerable<int> yIndexHiddenNeurons();

        IEnumerable<int> yIndexInputX();

        IEnumerable<int> yIndexOutputNeurons();
        #endregion

        #region Weight vector
        /// <summary>
        /// Number of weights  wH+1 (weights in array wf from 0 to wH)
        /// </summary>
        int wH { get; set; }

        /// <summary>
        ///   Init random weights with delta as range
        /// </summary>
        /// <param name="delta"></param>
        void InitRandomWf(double delta = 0.1);
        /// <summary>
        /// Must be called before gradients are added up over a sample set.
        /// </summary>
        void ZerodEdw();
        #endregion

        #region Compute output of network, update weights
        /// <summary>
        /// Compute output of network for given sample
        /// </summary>
        /// <param name="sample"></param>
        void ComputeNetworkFeedForward(Sample sample);

        /// <summary>
        /// dEdY for output nodes
        /// </summary>
        /// <param name="desiredLabel"></param>
        void SetdEdyFromDesiredOutput(int desiredLabel);

        /// <summary>
        /// Do backward gradient computation: dEdw's are added to dEdw for each pattern
        /// </summary>
        /// <param name="desiredLabel">Label for ground truth</param>
        void ComputeNetworkGradientBackward(int desiredLabel, bool InitDeDw = false);
        /// <summary>
        /// Divides the summed gradients by nrSamples, so it must not be called with 0.
        /// </summary>
        void dEdwfNormalise(int nrSamples);
        #endregion
        /// <summary>
        /// Read-only access to a node value by index.
        /// </summary>
        double this[int index] { get; }

        /// <summary>
        /// Returns the index of the predicted class, which is compared with Sample.label.
        /// </summary>
        int BestClass();
        double DeltaOutput();
    }
}
