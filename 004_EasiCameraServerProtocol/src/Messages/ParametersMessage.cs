/*
 * Carries positional string parameters as the JSON body {"Paras":[...]}. Subclasses map named
 * properties onto indexes through GetParameter and SetParameter. ToBinary and FromBinary convert
 * the private ParameterList with DataContractJsonSerializer, and the list is created lazily on the
 * first set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Sytazo.Pipe.Protocol;

using System.IO;
using System.Linq;
using System;

namespace EasiCamera.Server.Protocol.Messages
{
    /// <summary>
    /// ParametersMessage .Json to send.format: {"Paras":["str","str",...]}
    /// </summary>
    public class ParametersMessage : IMessage
    {
        /// <summary>
        /// List of ParameterList class.inner class.
        /// </summary>
        [DataContract]
        sealed class ParameterList
        {
            /// <summary>
            /// Deserialization does not run this constructor, so a body without "Paras" leaves
            /// Parameters null. The getters and setters below check for that.
            /// </summary>
            public ParameterList()
            {
                this.Parameters = new List<string>();
            }
            /// <summary>
            /// Entirety.
            /// </summary>
            [DataMember(
                Name = "Paras"//Attribution name.
                )]//DataMember conversion.
            public List<string> Parameters { get; set; }
        }

        /// <summary>
        /// Parameter list.
        /// </summary>
        private ParameterList Parameter // private being easier to use
        {
            get;
            set;
        }

        protected string GetParameter(int index)
        {
            if (Parameter == null || Parameter.Parameters == null)
                return String.Empty;
            // An index past the end reads as an empty string, as does a missing list.
            if (index >= Parameter.Parameters.Count)
                return String.Empty;
            return Parameter.Parameters[index];
        }

        protected void SetParameter(string value, int index)
        {
            if (Parameter == null)
            {
                Parameter = new ParameterList();
            }
            if (Parameter.Parameters == null)
            {
                Parameter.Parameters = new List<string>();
            }

            // Setting an existing index overwrites that slot in place.
            if (Parameter.Parameters.Count > index)
            {
                Parameter.Parameters[index] = value;
            }
            else
            {
                // Gaps are padded with empty strings. For example, with ["a"] and index 3, slots 1
                // and 2 get "" and "x" lands at 3, giving ["a","","","x"].
                int length = Parameter.Parameters.Count;
                for(int i = length; i < index; i++)
                {
                    Parameter.Parameters.Add(String.Empty);
                }
                Parameter.Parameters.Add(value);
            }
        }

        /// <summary>
        /// return Serialize bytes.
        /// 
        ///Realize byte conversion method, object sent (serialization)
        /// </summary>
        /// <returns>The binary.</returns>
        public byte[] ToBinary()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                DataContractJsonSerializer serializer =new DataContractJsonSerializer(typeof(ParameterList));
                // Only the parameter list is written, since the message holds no other serialized
                // state.
                serializer.WriteObject(stream, this.Parameter);
                return stream.ToArray();
            }
        }
        
        /// <summary>
        /// Parsing msg (deserialization).
        /// </summary>
        /// <param name="data">msg.</param>
        public void FromBinary(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ParameterList));
                // The decoded list replaces any earlier parameters entirely.
                this.Parameter = (ParameterList)serializer.ReadObject(stream);
            }
        }
    }
}
