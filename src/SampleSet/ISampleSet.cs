/*
 * Sequential reader: call First, then call GetNextSample while IsLastSample is false.
 */
namespace SampleSet
{
    public interface ISampleSet
    {
        void First();

        Sample GetNextSample();
        bool IsLastSample();

        int NrSamples { get; set; }
        int[] NrSamplesPerClass { get; set; }
    }
}
