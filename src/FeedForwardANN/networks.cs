/*
 * Implements a feed-forward neural network in which every unit, inputs included, shares one value
 * array y and one flat weight array wf, addressed by inclusive ranges: inputs 0..xH, hidden
 * hL..hH, outputs oL..oH. Each Neuron owns a contiguous weight slice wL..wH, with the bias first,
 * and a list cFrom of the y indices it reads. Subclass constructors build these slices for a
 * single-layer, a fully connected one-hidden-layer and a cascade topology. A forward pass loads a
 * Sample into y and runs the neuron list in order. The backward pass must follow on the same
 * sample: it seeds output errors against a one-hot label, runs the list in reverse and adds into
 * dEdy and dEdwf until they are zeroed, and dEdwfNormalise turns the sums into a mean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using SampleSet;
namespace FeedForwardANN
{
    /// <summary>
    /// Subclass constructors must set the dimensions, wH and Neurons, and Neurons must list each
    /// neuron after all the neurons it reads from, because both passes rely on list order.
    /// </summary>
    public class FeedForwardNetwork : IFeedForwardNetwork
    {
        /// <summary>
        /// Value of every unit, inputs first; it holds the last forward pass and is read again by
        /// the backward pass.
        /// </summary>
        public double[] y;
        /// <summary>
        /// Error derivative per unit; output entries are seeded from the label, and the other
        /// entries are added into by the neurons that read them.
        /// </summary>
        public double[] dEdy;

        int _yH;
         public int yH
        {
            // Setting yH reallocates y and dEdy with yH+1 zeroed entries, discarding earlier
            // values.
            set
            {
                _yH = value;
                y = new double[_yH + 1];
                dEdy = new double[_yH + 1];
            }
            get { return _yH; }

        }

         /// <summary>
         /// hL and oL are derived, so hidden units directly follow the inputs and outputs directly
         /// follow the hidden units, with no gaps.
         /// </summary>
         public int xH { get; set; }
         public int hL { get { return xH + 1; } }
         public int hH { get; set; }
         public int oL { get { return hH + 1; } }
         public int oH { get { return yH; } }

         /// <summary>
         /// Example: (3, 2, 4) gives inputs 0..2, hidden 3..4, outputs 5..8 and arrays of 9
         /// entries. yH is set last so that the arrays are sized for the full layout; with nHidden
         /// 0, hH equals xH and the hidden range is empty.
         /// </summary>
         public void SetNetworkDimensions(
            int nInput,
            int nHidden,
            int nOut
            )
        {
            xH = nInput - 1;
            hH = nInput + nHidden - 1;
            yH = nInput + nHidden + nOut - 1;
        }
         public IEnumerable<int> yIndexInputX()
         {
             for (int n = 0; n <= xH; n++)
             {
                 yield return n;
             }
         }
         public IEnumerable<int> yIndexHiddenNeurons()
         {
             for (int n = hL; n <= hH; n++)
             {
                 yield return n;
             }
         }
         public IEnumerable<int> yIndexOutputNeurons()
         {
             for (int n = oL; n <= oH; n++)
             {
                 yield return n;
             }
         }
         /// <summary>
         /// Covers every computed unit, so a forward pass can clear all hidden and output values.
         /// </summary>
         public IEnumerable<int> yIndexAllNotInputNeurons()
         {
             for (int n = hL; n <= yH; n++)
             {
                 yield return n;
             }
         }
         public IEnumerable<int> yIndexAll()
         {
             for (int n = 0; n <= yH; n++)
             {
                 yield return n;
             }
         }

         int _wH;

         /// <summary>
         /// Setting wH reallocates wf and dEdwf with wH+1 entries, so any existing weights are lost
         /// and must be initialised afterwards.
         /// </summary>
         public int wH
         {

             set
             {
                 _wH = value;
                 wf = new double[_wH + 1];
                 dEdwf = new double[_wH + 1];
             }
             get { return _wH; }
         }

         /// <summary>
         /// All weights live in one array; each neuron reads only its own slice wL..wH.
         /// </summary>
         public double[] wf;
         /// <summary>
         /// Gradient of the error for each weight, summed over every backward pass since the last
         /// zeroing.
         /// </summary>
         public double[] dEdwf;
         public IEnumerable<int> wfIndexAll()
         {
             for (int n = 0; n <= wH; n++)
             {
                 yield return n;
             }
         }


         /// <summary>
         /// Evaluation order: each neuron appears after every neuron whose output it reads.
         /// </summary>
         public List<Neuron> Neurons;


         /// <summary>
         /// Draws each weight uniformly from [-delta/2, delta/2); with the default 0.1 that range
         /// is [-0.05, 0.05).
         /// </summary>
         public void InitRandomWf(double delta = 0.1)
         {
             Random r = new Random();
             foreach (int n in this.wfIndexAll())
                 this.wf[n] = r.NextDouble() * delta - 0.5 * delta;
         }
         public void ZerodEdw()
         {
             foreach (int n in this.wfIndexAll())
                 this.dEdwf[n] = 0;
         }


         /// <summary>
         /// Overwrites xH with the sample's value, so hL and the input range follow the sample, and
         /// sample.x must hold at least xH+1 entries. All computed units are then zeroed.
         /// </summary>
         public void ySetFromSample(Sample sample)
         {
             this.xH = sample.xH;
             foreach (int n in this.yIndexInputX())
             {
                 this.y[n] = sample.x[n];
             }
             foreach (int n in this.yIndexAllNotInputNeurons())
             {
                 this.y[n] = 0;
             }
         }


         /// <summary>
         /// Neurons run in list order, so a neuron that reads a hidden unit sees the value computed
         /// earlier in the same pass.
         /// </summary>
         public void ComputeNetworkFeedForward(Sample sample)
         {
             this.ySetFromSample(sample);
             foreach (Neuron neuron in this.Neurons)
                 neuron.ComputeOutput(ref this.wf, ref this.y);

         }
         /// <summary>
         /// Gradient of half the squared error against a one-hot target: output k gets y - 1 when k
         /// equals desiredLabel and y otherwise. Example: desiredLabel 1 with oL 5 targets unit 6.
         /// Hidden entries are reset first because neurons only add into them.
         /// </summary>
         public void SetdEdyFromDesiredOutput(int desiredLabel)
         {
             double desired_output_neuron;
             foreach (int n in yIndexHiddenNeurons())
                 this.dEdy[n] = 0;
             foreach (int n in yIndexOutputNeurons())
             {
                 if (n - oL == desiredLabel) desired_output_neuron = 1;
                 else desired_output_neuron = 0;
                 this.dEdy[n] = (this.y[n] - desired_output_neuron);
             }
         }
         /// <summary>
         /// Needs a forward pass on the same sample so that y is current. Reverse list order
         /// ensures each neuron's dEdy has every downstream contribution before it is passed on.
         /// Pass InitDeDw true for the first sample of a batch; otherwise dEdwf keeps summing.
         /// </summary>
         public void ComputeNetworkGradientBackward(int desiredLabel, bool InitDeDw = false)
         {
             if (InitDeDw) this.ZerodEdw();
             this.SetdEdyFromDesiredOutput(desiredLabel);
             for (int n = this.Neurons.Count - 1; n >= 0; n--)
                 this.Neurons[n].ComputeGradientBackward(
                           ref this.wf, ref this.y,    // they are of the FeedForwardNetwork instance, 
                         // and does not change after the forward
                           ref this.dEdy, ref this.dEdwf);


         }

         /// <summary>
         /// Divides the summed gradient by the sample count to give the batch mean; an nrSamples of
         /// zero yields infinities or NaN.
         /// </summary>
         public void dEdwfNormalise(int nrSamples)
         {
             foreach (int n in this.wfIndexAll())
                 this.dEdwf[n] = this.dEdwf[n] / nrSamples;

         }



         /// <summary>
         /// Returns output number index, counted from 0 at oL, as left by the last forward pass.
         /// </summary>
         public double this[int index]
         {
             get
             {
                 return y[index + oL];
             }
         }
         /// <summary>
         /// Index of the largest output relative to oL; on ties the earliest output wins because
         /// the comparison is strict.
         /// </summary>
         public int BestClass()
         {
             int bc = this.oL;
             foreach (int n in yIndexOutputNeurons())
                 if (y[n] > y[bc])
                     bc = n;
             return bc - oL;
         }
         /// <summary>
         /// Margin between the largest and the second-largest output. c2 starts at the first output
         /// other than bc and then takes any larger output that is not bc. Example: outputs 0.2,
         /// 0.9, 0.4 give bc at oL+1, c2 moves from oL to oL+2, and the result is 0.5. Needs at
         /// least two outputs.
         /// </summary>
         public double DeltaOutput()
         {
             int bc = this.oL;
             foreach (int n in yIndexOutputNeurons())
                 if (y[n] > y[bc])
                     bc = n;

             int c2 = this.oL;
             if (bc == this.oL) c2 = this.oL + 1;
             foreach (int n in yIndexOutputNeurons())
                 if (n != bc)
                     if (y[n] > y[c2])
                         c2 = n;
             return y[bc] - y[c2];

         }

    }
    /// <summary>
    /// Has no hidden layer: each output neuron reads every input directly.
    /// </summary>
    public class OneLayerNetwork : FeedForwardNetwork
    {
        public OneLayerNetwork(int NrInputs, int NrOutputs)
        {
            this.SetNetworkDimensions(NrInputs, 0, NrOutputs);
            // Each output gets one bias plus one weight per input. Example: 2 inputs and 3 outputs
            // give wH 8, and neuron k owns weights 3k..3k+2.
            this.wH = (NrInputs + 1) * NrOutputs - 1;
            this.Neurons = new List<Neuron>();
            int nrw = 0;
            foreach (int out_idx in this.yIndexOutputNeurons())
            {
                Neuron n = new SigmoidNeuron();
                n.yIndexOut = out_idx;
                // Set before cFrom is filled, because the cFromH setter reallocates cFrom.
                n.cFromH = this.xH;

                int index_neuron_con = 0;
                // The first weight of the slice is the bias, which has no cFrom entry.
                n.wL = nrw; nrw++;
                foreach (int i in this.yIndexInputX())
                {
                    n.cFrom[index_neuron_con] = i;
                    nrw++; index_neuron_con++;
                }


                n.wH = nrw - 1;
                this.Neurons.Add(n);
            }


        }

    }
    /// <summary>
    /// Hidden neuron k reads every input and hidden neurons 0..k-1; each output neuron reads every
    /// input and every hidden neuron.
    /// </summary>
    public class CascadeNetwork : FeedForwardNetwork
    {
        public void InsertCascadeNeuron()
        {

        }
        public CascadeNetwork(int NrInputs, int NrHidden, int NrOutputs)
        {
            this.SetNetworkDimensions(NrInputs, NrHidden, NrOutputs);
            // Hidden neuron k has I+1+k weights and each output I+H+1, for a total of (I+1)(H+O) +
            // H(H-1)/2 + HO. Example: I 2, H 2, O 1 gives 3+4+5 = 12 weights and wH 11.
            this.wH = ((NrInputs + 1) * (NrHidden + NrOutputs) - 1);
            this.wH = this.wH + (NrHidden - 1) * NrHidden / 2 + NrHidden * NrOutputs;
            this.Neurons = new List<Neuron>();
            int nrw = 0;


            foreach (int hid_idx in this.yIndexHiddenNeurons())
            {
                Neuron n = new SigmoidNeuron();
                n.wL = nrw;
                n.yIndexOut = hid_idx;
                // Equals xH + k for hidden neuron k: the inputs plus k earlier hidden neurons,
                // minus one for the inclusive bound.
                n.cFromH = this.xH + 1 + (hid_idx - this.hL) - 1;
                int index_neuron_con = 0;
                nrw++;   // for the bias
                foreach (int i in this.yIndexInputX())
                {
                    n.cFrom[index_neuron_con] = i;
                    index_neuron_con++;
                    nrw++;
                }
                // Only earlier hidden neurons are connected, which keeps the list order valid for
                // the forward pass.
                foreach (int i in this.yIndexHiddenNeurons())
                    if (i < hid_idx)
                    {
                        n.cFrom[index_neuron_con] = i;
                        index_neuron_con++;
                        nrw++;

                    }

                Debug.Assert((index_neuron_con - 1) == n.cFromH, "Check number of connections in cascade network");

                n.wH = nrw - 1;
                this.Neurons.Add(n);


            }



            foreach (int out_idx in this.yIndexOutputNeurons())
            {
                Neuron n = new SigmoidNeuron();
                n.wL = nrw;
                n.yIndexOut = out_idx;
                // Gives hH+1 connections: all inputs followed by all hidden neurons.
                n.cFromH = this.hH;
                int index_neuron_con = 0;
                nrw++;
                foreach (int i in this.yIndexInputX().Concat<int>(this.yIndexHiddenNeurons()))
                {
                    n.cFrom[index_neuron_con] = i; index_neuron_con++;
                    nrw++;

                }
                n.wH = nrw - 1;
                Debug.Assert((index_neuron_con - 1) == n.cFromH, "Check number of connections in cascade network");
                this.Neurons.Add(n);

            }

            Debug.Assert((nrw - 1) == this.wH, "Check number of weights cascade network");


        }


    }

    /// <summary>
    /// Hidden neurons read only the inputs; output neurons read only the hidden neurons.
    /// </summary>
    public class FullyConnectedOneHiddenLayerNetwork : FeedForwardNetwork
    {
        public FullyConnectedOneHiddenLayerNetwork(int NrInputs, int NrHidden, int NrOutputs)
        {
            this.SetNetworkDimensions(NrInputs, NrHidden, NrOutputs);
            // Example: 2 inputs, 3 hidden and 2 outputs give 3 weights per hidden neuron and 4 per
            // output, 17 in all, so wH is 16.
            this.wH = (NrInputs + 1) * NrHidden + (NrHidden + 1) * NrOutputs - 1;
            this.Neurons = new List<Neuron>();
            int nrw = 0;


            foreach (int hid_idx in this.yIndexHiddenNeurons())
            {
                Neuron n = new SigmoidNeuron();
                n.wL = nrw;
                n.yIndexOut = hid_idx;
                n.cFromH = this.xH;
                int index_neuron_con = 0;
                nrw++;   // for the bias
                foreach (int i in this.yIndexInputX())
                {
                    n.cFrom[index_neuron_con] = i;
                    index_neuron_con++;
                    nrw++;
                }

                n.wH = nrw - 1;
                Debug.Assert((index_neuron_con - 1) == n.cFromH, "Check number of connections in cascade network");
                this.Neurons.Add(n);


            }



            foreach (int out_idx in this.yIndexOutputNeurons())
            {
                Neuron n = new SigmoidNeuron();
                n.wL = nrw;
                n.yIndexOut = out_idx;
                // hH - hL is the inclusive upper bound for one connection per hidden neuron.
                n.cFromH = this.hH - this.hL;
                int index_neuron_con = 0;
                nrw++;
                foreach (int i in this.yIndexHiddenNeurons())
                {
                    n.cFrom[index_neuron_con] = i; index_neuron_con++;
                    nrw++;

                }
                n.wH = nrw - 1;
                Debug.Assert((index_neuron_con - 1) == n.cFromH, "Check number connections in  fully connected one hidden Layer network");
                this.Neurons.Add(n);

            }

            Debug.Assert((nrw - 1) == this.wH, "Check number weights in fully connected one hidden Layer network");


        }


    }
    /// <summary>
    /// Weight layout: wf[wL] is the bias and wf[wL + 1 + n] pairs with cFrom[n], so a slice holds
    /// cFromH + 2 weights.
    /// </summary>
    public abstract class Neuron : INeuron
    {
        public int wL { get; set; }
        public int wH { get; set; }
        public IEnumerable<int> wfIndexNeuron()
        {
            for (int n = this.wL; n <= this.wH; n++)
            {
                yield return n;
            }
        }

        int _cFromH;

        public int cFromH
        {

            set
            {
                _cFromH = value;
                this.cFrom = new int[_cFromH + 1];
            }
            get { return _cFromH; }

        }

        /// <summary>
        /// Declared after cFromH, so that XmlSerializer reads it after the setter of cFromH has
        /// reallocated it.
        /// </summary>
        public int[] cFrom { get; set; }

        public IEnumerable<int> cFromIndex()
        {
            for (int n = 0; n <= this.cFromH; n++)
            {
                yield return n;
            }
        }

        public int yIndexOut { get; set; }

        /// <summary>
        /// Clamped outside (-10, 10) to exactly 0 or 1, which also makes the sigmoid gradient
        /// y(1-y) exactly zero there, so a saturated neuron passes no error back.
        /// </summary>
        public double SigmoidFunction(double z)
        {
            if (z <= -10.0)
                return 0;
            else
                if (z >= 10.0)
                    return 1;
                else
                    return (1 / (1 + Math.Exp(-z)));
        }


        public abstract void ComputeOutput(ref double[] wf, ref double[] y);
        public abstract void ComputeGradientBackward(ref double[] wf, ref double[] y, ref double[] dEdy, ref double[] dEdwf);


    }
    public class LinearNeuron : Neuron
    {
        /// <summary>
        /// Computes z as the bias plus the sum of each weight times its source value, walking the
        /// weight slice in step with cFrom.
        /// </summary>
        public double ComputeWeithedLinearOutput(double[] wf, double[] y)
        {
            int wn = this.wL;
            double z = wf[wn];
            foreach (int n in this.cFromIndex())
            {
                wn++;
                z += wf[wn] * y[this.cFrom[n]];
            }
            return z;
        }
        public override void ComputeOutput(ref double[] wf, ref double[] y)
        {
            double z = ComputeWeithedLinearOutput(wf, y);
            y[this.yIndexOut] = z;


        }
        /// <summary>
        /// Treats this neuron's dEdy entry as dE/dz, which for a linear neuron is the same value.
        /// It adds dEdz to the bias gradient, dEdz times each weight into that source's dEdy, and
        /// dEdz times each source value into that weight's gradient. Every update adds, so
        /// contributions from several neurons and samples combine.
        /// </summary>
        public void ComputeGradientWeightedLineairOutput(double[] wf, double[] y, double[] dEdy, double[] dEdwf)
        {
            double dEdz = dEdy[this.yIndexOut];
            int wn = this.wL;
            dEdwf[wn] = dEdwf[wn] + dEdz;
            foreach (int n in this.cFromIndex())
            {
                wn++;
                int conn = this.cFrom[n];
                dEdy[conn] = dEdy[conn] + dEdz * wf[wn];

                dEdwf[wn] = dEdwf[wn] + (dEdz * y[conn]);

            }
        }
        public override void ComputeGradientBackward(ref double[] wf, ref double[] y, ref double[] dEdy, ref double[] dEdwf)
        {
            this.ComputeGradientWeightedLineairOutput(wf, y, dEdy, dEdwf);
        }


    }
    public class SigmoidNeuron : LinearNeuron
    {
        public override void ComputeOutput(ref double[] wf, ref double[] y)
        {
            double z = ComputeWeithedLinearOutput(wf, y);
            y[this.yIndexOut] = SigmoidFunction(z);
        }
        public override void ComputeGradientBackward(ref double[] wf, ref double[] y, ref double[] dEdy, ref double[] dEdwf)
        {
            // Turns dE/dy into dE/dz in place using the sigmoid derivative y(1-y); it must run
            // once per backward pass, because a second call would scale the value again.
            dEdy[this.yIndexOut] = dEdy[this.yIndexOut] * (y[this.yIndexOut]) * (1 - y[this.yIndexOut]);

            this.ComputeGradientWeightedLineairOutput(wf, y, dEdy, dEdwf);
        }

    }
}
