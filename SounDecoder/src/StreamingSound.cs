/*
 * Base for sounds that play through SoundPart objects. The first part is given or built from a
 * decoder, rejected if null, bound to the sound and kept in FirstPart. Subclasses track which part
 * is playing through CurrentPart.
 */
using System;

namespace SounDecoder
{
    namespace Sounds
    {
        public abstract class StreamingSound : Sound
        {
            public SoundPart FirstPart
            {
                get;
                protected set;
            }

            public abstract SoundPart CurrentPart
            {
                get;
                protected set;
            }

            protected StreamingSound(SoundDecoder decoder) : this(new SoundPart(decoder))
            {
            }

            protected StreamingSound(SoundPart firstPart)
            {
                if(firstPart == null)
                {
                    throw new ArgumentNullException();
                }
                FirstPart = firstPart;
                firstPart.Bind(this);
            }
        }
    }
}
