/*
 * Binds the shared FLAC callbacks to the native decoder's Ogg initialiser, for FLAC data carried
 * in an Ogg container.
 */
using System;
using System.IO;

namespace SounDecoder
{
  public class OggFlacDecoder : FlacDecoder
  {
    public OggFlacDecoder( Stream source ) : base( source )
    {
    }

    protected override Helper.StreamDecoderInitStatus InitializeStream(
      IntPtr decoder, IntPtr clientData )
    {
      // Each assignment stores the delegate in an inherited field before passing it, keeping it
      // referenced while the decoder holds it.
      return Helper.InitializeOggStream( decoder,
        ReadCallback = Helper.ReadCallback,
        SeekCallback = Helper.SeekCallback,
        TellCallback = Helper.TellCallback,
        LengthCallback = Helper.LengthCallback,
        EofCallback = Helper.EofCallback,
        WriteCallback = Helper.WriteCallback,
        MetadataCallback = Helper.MetadataCallback,
        ErrorCallback = Helper.ErrorCallback,
        clientData );
    }
  }
}
