/*
 * Base for sounds backed by a single SoundPart, which is built from a decoder or supplied
 * directly, rejected if null, bound to the sound at construction and exposed through Part;
 * subclasses supply Clone.
 */
using System;

namespace SounDecoder
{
    namespace Sounds
    {
        public abstract class StaticSound : Sound
        {
            public SoundPart Part
            {
                get;
                protected set;
            }

            public abstract StaticSound Clone();

            protected StaticSound(SoundDecoder decoder) : this(new SoundPart(decoder))
            {
            }

            protected StaticSound(SoundPart part)
            {
                if(part == null)
                {
                    throw new ArgumentNullException();
                }
                Part = part;
                part.Bind(this);
            }
        }
    }
}
