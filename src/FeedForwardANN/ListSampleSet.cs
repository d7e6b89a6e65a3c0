/*
 * Serves samples from a list that the derived MakeList fills during construction. First resets the
 * shared cursor, and GetNextSample returns the entry at the cursor and then advances it.
 */
using System.Collections.Generic;
using SampleSet;

namespace FeedForwardANN
{
    public abstract class ListSampleSet : ISampleSet
    {
        private int iSample;

        abstract public void MakeList();

        public ListSampleSet()
        {
            MakeList();
        }

        public void First()
        {
            iSample = 0;
        }

        public Sample GetNextSample()
        {
            iSample++;
            return samples[iSample - 1];
        }

        public bool IsLastSample()
        {
            // True once the cursor has passed the last entry, so an empty list reports true at
            // once.
            return iSample > samples.Count - 1;
        }

        public int NrSamples
        {
            get;
            set;
        }

        public int[] NrSamplesPerClass
        {
            get;
            set;
        }

        public List<Sample> samples = new List<Sample>();
    }
}
