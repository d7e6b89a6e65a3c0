/*
 * Round-trips the neurons of a cascade network through an XML file in the temp folder. The loaded
 * list must match the saved one in order, in exact type and in weight range, connections and
 * output index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace FeedForwardANN.Tests
{
    public class SerializeNeuronsTests
    {
        [Fact]
        public void SavedNeuronsLoadWithTheirWeightsAndConnections()
        {
            List<Neuron> saved = new CascadeNetwork(2, 2, 2).Neurons;
            string fileName = Path.GetTempFileName();
            var loaded = new List<Neuron>();
            try
            {
                SerializeNeurons.XmlSerializeNeurons(saved, fileName);
                // Any console read made during loading sees end of input at once instead of
                // waiting.
                Console.SetIn(new StringReader(""));
                SerializeNeurons.XmlDeserializeNeurons(loaded, fileName);
                // the loaded file is released again
                File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            }
            finally
            {
                // The temp file is removed even when a step above throws.
                File.Delete(fileName);
            }

            Assert.Equal(saved.Count, loaded.Count);
            for (int i = 0; i < saved.Count; i++)
            {
                // IsType demands the exact runtime type, so each neuron subclass has to survive
                // the round trip.
                Assert.IsType(saved[i].GetType(), loaded[i]);
                Assert.Equal(saved[i].wL, loaded[i].wL);
                Assert.Equal(saved[i].wH, loaded[i].wH);
                Assert.Equal(saved[i].cFromH, loaded[i].cFromH);
                Assert.Equal(saved[i].cFrom, loaded[i].cFrom);
                Assert.Equal(saved[i].yIndexOut, loaded[i].yIndexOut);
            }
        }
    }
}
