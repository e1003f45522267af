// Stand-in for Yeti.MMedia.AudioWriterConfig (the serializable writer settings base class of
// the Yeti "C# MP3 Compressor" sources): keeps the WaveFormat and serializes it.
using System;
using System.Runtime.Serialization;
using WaveLib;

namespace Yeti.MMedia
{
	[Serializable]
	public class AudioWriterConfig : ISerializable
	{
		protected WaveFormat m_Format;

		protected AudioWriterConfig(SerializationInfo info, StreamingContext context)
		{
			m_Format = new WaveFormat(info.GetInt32("Format.nSamplesPerSec"), info.GetInt16("Format.wBitsPerSample"), info.GetInt16("Format.nChannels"));
		}

		public AudioWriterConfig(WaveFormat format)
		{
			m_Format = format;
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Format.nSamplesPerSec", m_Format.nSamplesPerSec);
			info.AddValue("Format.wBitsPerSample", m_Format.wBitsPerSample);
			info.AddValue("Format.nChannels", m_Format.nChannels);
		}
	}
}
