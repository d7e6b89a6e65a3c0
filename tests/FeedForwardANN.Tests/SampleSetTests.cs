/*
 * Checks that the OR and XOR sets each give four samples, with the inputs (0,0), (1,0), (0,1),
 * (1,1), ids 0 to 3 and the labels of their logic function. It also checks that First rewinds the
 * pass.
 */
using System;
using System.Collections.Generic;
using SampleSet;
using Xunit;

namespace FeedForwardANN.Tests
{
    public class SampleSetTests
    {
        [Theory]
        [InlineData(typeof(OrSampleSet), new[] { 0, 1, 1, 1 })]
        [InlineData(typeof(XOrSampleSet), new[] { 0, 1, 1, 0 })]
        public void SampleSetGivesItsFourSamplesInOrder(Type kind, int[] labels)
        {
            var set = (ISampleSet)Activator.CreateInstance(kind);
            var seen = new List<Sample>();
            set.First();
            // IsLastSample has to turn true right after the fourth read, or the count check fails.
            while (!set.IsLastSample())
                seen.Add(set.GetNextSample());

            Assert.Equal(4, set.NrSamples);
            Assert.Equal(labels, seen.ConvertAll(s => s.label));
            Assert.Equal(new[] { 0, 1, 2, 3 }, seen.ConvertAll(s => s.id));
            Assert.Equal(new[] { new float[] { 0, 0 }, new float[] { 1, 0 }, new float[] { 0, 1 }, new float[] { 1, 1 } },
                seen.ConvertAll(s => s.x));

            // First starts the pass again.
            set.First();
            // Assert.Same requires the very same object back, so a rewind hands out the stored
            // samples rather than new ones.
            Assert.Same(seen[0], set.GetNextSample());
        }
    }
}
