/*
 * Builds the four two-input XOR patterns, where mixed inputs are class 1 and equal inputs are
 * class 0, so no single linear split separates them.
 */
using SampleSet;

namespace FeedForwardANN
{
    /// <summary>
    ///  XOr-classifier with bias input
    /// </summary>
    public class XOrSampleSet : ListSampleSet
    {
        public override void MakeList()
        {
            Sample d00 = new Sample() { xH = 1, label = 0, id = 0, x = new float[2] { 0, 0 } };
            Sample d10 = new Sample() { xH = 1, label = 1, id = 1, x = new float[2] { 1, 0 } };
            Sample d01 = new Sample() { xH = 1, label = 1, id = 2, x = new float[2] { 0, 1 } };
            Sample d11 = new Sample() { xH = 1, label = 0, id = 3, x = new float[2] { 1, 1 } };

            samples.Add(d00);
            // NrSamples is counted by hand next to the list, so every Add needs its own increment.
            NrSamples++;

            samples.Add(d10);
            NrSamples++;

            samples.Add(d01);
            NrSamples++;

            samples.Add(d11);
            NrSamples++;

            // Resets the cursor so reading starts at the first pattern.
            First();
        }

    }
}
