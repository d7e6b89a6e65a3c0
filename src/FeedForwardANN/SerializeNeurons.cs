using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

namespace FeedForwardANN
{
    /// <summary>
    /// Neuron subclasses missing from the types list cannot be written or read by XmlSerializer.
    /// </summary>
    public static class SerializeNeurons
    {
        /// <summary>
        ///  To serialize Neurons
        /// </summary>
        /// <param name="neurons">List of neurons</param>
        /// <param name="fileName">file to be saved</param>
        public static void XmlSerializeNeurons(List<Neuron> neurons, string fileName)
        {
            // first we create a serializer object 
            // needed to serialize an object of this type.
            Type[] types = { typeof(Neuron), typeof(SigmoidNeuron), typeof(LinearNeuron) };

            // The extra types let XmlSerializer handle derived neurons held in a List of the base
            // Neuron type.
            XmlSerializer nSerializer = new XmlSerializer(typeof(List<Neuron>), types);

            // create an object of type FileStream to write
            // the serialized data to a file. 
            // The using block closes it, also when Serialize throws.
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                // Serialize 'neurons' to file stream. That is, write 
                // it to the file. 
                nSerializer.Serialize(fs, neurons);
            }
        }


        /// <summary>
        /// Deserialize a list of Neurons from XML
        /// </summary>
        public static void XmlDeserializeNeurons(List<Neuron> neurons, string fileName)
        {

            // first we create a serializer object 
            // needed to serialize/deserialize an object of this type.
            Type[] types = { typeof(Neuron), typeof(SigmoidNeuron), typeof(LinearNeuron) };
 
            // The types list here must match the one used when saving, or files containing those
            // subclasses will fail to load.
            XmlSerializer nSerializer = new XmlSerializer(typeof(List<Neuron>), types);

            // open a file to read from the sate of the object
            List<Neuron> tmpList;
            using (FileStream fs = new FileStream(fileName, FileMode.Open))
            {
                tmpList = (List<Neuron>)nSerializer.Deserialize(fs);
            }
            neurons.AddRange(tmpList);

            // Write the content to console
            nSerializer.Serialize(Console.Out, tmpList);


            // Blocks until a line is read from the console.
            Console.ReadLine();
        }
    }
}
