using System;
using System.Linq;
using System.Text;

namespace SounDecoder.Sounds
{
    /// <summary>
    /// Defines a part of a <see cref="SoundDecoder">SoundDecoder</see>.
    /// </summary>
    public class SoundPart
    {
        /// <summary>
        /// Represents a special offset of a part which indicates that the part represents a whole sound stream.
        /// </summary>
        public const long WholeOffset = -1;

        /// <summary>
        /// Initializes a new instance of this <see cref="SoundPart">SoundPart</see> class with the specified <see cref="SoundDecoder">SoundDecoder</see>.
        /// </summary>
        /// <param name="decoder">the <see cref="SoundDecoder">SoundDecoder</see> of this part.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="decoder"/> is null.</exception> 
        public SoundPart(SoundDecoder decoder)
            : this(decoder, WholeOffset, WholeOffset)
        {
        }

        /// <summary>
        /// Initializes a new instance of this <see cref="SoundPart">SoundPart</see> class with the specified <see cref="SoundDecoder">SoundDecoder</see> and start and end offset.
        /// </summary>
        /// <param name="decoder">the <see cref="SoundDecoder">SoundDecoder</see> of this part.</param>
        /// <param name="start">the start (in the number of samples) of this part.</param>
        /// <param name="end">the end (in the number of samples plus one) of this part.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="decoder"/> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        ///     <paramref name="start"/> is negative or <paramref name="end"/> is less than <paramref name="start"/>.
        /// </exception>
        public SoundPart(SoundDecoder decoder, long start, long end)
            : this(decoder, start, end, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of this <see cref="SoundPart">SoundPart</see> class with the specified <see cref="SoundDecoder">SoundDecoder</see> and linked to a next <see cref="SoundPart">SoundPart</see>.
        /// </summary>
        /// <param name="decoder">the <see cref="SoundDecoder">SoundDecoder</see> of this part.</param>
        /// <param name="nextPart">the part that continue this part.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="decoder"/> is null.</exception>
        public SoundPart(SoundDecoder decoder, SoundPart nextPart)
            : this(decoder, WholeOffset, WholeOffset, nextPart)
        {
        }

        /// <summary>
        /// Initializes a new instance of this <see cref="SoundPart">SoundPart</see> class with the specified <see cref="SoundDecoder">SoundDecoder</see>, start and end offset and linked to a next <see cref="SoundPart">SoundPart</see>.
        /// </summary>
        /// <param name="decoder">the <see cref="SoundDecoder">SoundDecoder</see> of this part.</param>
        /// <param name="start">the start (in the number of samples) of this part.</param>
        /// <param name="end">the end (in the number of samples plus one) of this part.</param>
        /// <param name="nextPart">the part that continue this part.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="decoder"/> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        ///     <paramref name="start"/> is negative or <paramref name="end"/> is less than <paramref name="start"/>.
        /// </exception>
        public SoundPart(SoundDecoder decoder, long start, long end, SoundPart nextPart)
        {
            // The decoder is checked first, so a null decoder throws ArgumentNullException even
            // when the offsets are also invalid.
            if (decoder == null)
                throw new ArgumentNullException();
            // The range is only checked when at least one offset differs from WholeOffset. A pair
            // of -1 values marks a whole part, but a single -1 next to a real offset fails the
            // start < 0 or end < start test.
            if (start != WholeOffset || end != WholeOffset)
            {
                // Start equal to end is allowed and gives an empty part of length zero.
                if (start < 0 || end < start)
                    throw new ArgumentOutOfRangeException();
            }

            // initial some properties
            this.Decoder = decoder;
            // The raw values go into the backing fields. The getters clamp them to the decoder
            // length only while the decoder is open and not disposed.
            this.Start = start;
            this.End = end;
            this.Sound = null;
            this.NextPart = nextPart;
        }

        /// <summary>
        /// Gets the <see cref="SoundDecoder"/> associated with this <see cref="SoundPart">SoundPart</see>.
        /// </summary>
        public SoundDecoder Decoder { get; protected set; }

        /// <summary>
        /// Gets the start (in the number of samples) of this <see cref="SoundPart">SoundPart</see>.
        /// </summary>
        public long Start
        {
            get
            {
                // Before the decoder is opened, or after it is disposed, there is no length to
                // clamp against, so the stored value is returned as is, which can be WholeOffset.
                if (this.Decoder.Opened && !this.Decoder.Disposed)
                {
                    // A whole part starts at sample 0 once the decoder is open, no matter what was
                    // stored.
                    if (this.IsWhole)
                        return 0;
                    else
                        return Math.Min(this.start, this.Decoder.Length);
                }
                else
                {
                    return this.start;
                }
            }

            protected set
            {
                this.start = value;
            }
        }

        /// <summary>
        /// Gets the end (in the number of samples plus one) of this <see cref="SoundPart">SoundPart</see>.
        /// </summary>
        public long End
        {
            get
            {
                // End is exclusive and is clamped to Length + 1. With a decoder length of 1000 and
                // a stored end of 5000, End returns 1001.
                if (this.Decoder.Opened && !this.Decoder.Disposed)
                {
                    // A whole part ends one past the decoder length, so its Length equals Length +
                    // 1 minus 0.
                    if (this.IsWhole)
                        return this.Decoder.Length + 1;
                    else
                        return Math.Min(this.end, this.Decoder.Length + 1);
                }
                else
                {
                    return this.end;
                }
            }

            protected set
            {
                this.end = value;
            }
        }

        /// <summary>
        /// Gets the length (in the number of samples) of this <see cref="SoundPart">SoundPart</see>.
        /// </summary>
        public long Length
        {
            get
            {
                // A whole part has no known size until its decoder is open, so it reports -1
                // rather than the difference of two WholeOffset values, which would be 0.
                if (this.IsWhole)
                {
                    if (!this.Decoder.Opened || this.Decoder.Disposed)
                        return -1;
                }
                // For a non-whole part on a closed decoder, this uses the raw stored offsets, so
                // the result can change once the decoder opens and clamping applies.
                return this.End - this.Start;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="SoundPart">SoundPart</see> represents a whole <see cref="SoundDecoder">SoundDecoder</see>.
        /// </summary>
        public bool IsWhole
        {
            get
            {
                // IsWhole reads the backing fields, not the properties. The public Start and End
                // getters rewrite WholeOffset once the decoder is open, so reading them here would
                // lose the flag.
                return this.start == WholeOffset && this.end == WholeOffset;
            }
        }
        private long start;
        private long end;

        /// <summary>
        /// Gets the <see cref="Sound">Sound</see> this <see cref="SoundPart">SoundPart</see> has been bound to, or null if it has not been bound.
        /// </summary>
        public Sound Sound { get; private set; }

        /// <summary>
        /// Bind this <see cref="SoundPart">SoundPart</see> to a sound.
        /// </summary>
        /// <param name="sound">the <see cref="Sound">Sound</see> bind to.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="sound"/> is null.</exception>
        /// <exception cref="System.InvalidOperationException"><see cref="SoundPart">SoundPart</see> has been bound a different <see cref="Sound">Sound</see>.</exception>
        public void Bind(Sound sound)
        {
            if (sound == null)
                throw new ArgumentNullException();
            // Binding the same Sound again does nothing, so the EndOfPart handler is not attached
            // twice.
            if (object.ReferenceEquals(sound, this.Sound))
                return;
            else if (this.Sound != null)
                throw new InvalidOperationException();

            // Sound is assigned before sound.Bind is called. If that call throws, this part stays
            // bound to the sound without an event subscription.
            this.Sound = sound;
            sound.Bind(Decoder);
            // Every part bound to a sound receives that sound's EndOfPart events. OnEndOfPart
            // filters them down to the events meant for this part.
            sound.EndOfPart += new EndOfPartEventHandler((sender, e) =>
            {
                OnEndOfPart(e);
            });
        }

        /// <summary>
        /// Gets or sets the part that continue this <see cref="SoundPart">SoundPart</see>.
        /// </summary>
        public SoundPart NextPart { get; set; }

        /// <summary>
        /// Occurs when the end of this <see cref="SoundPart">SoundPart</see> is played.
        /// </summary>
        public event EventHandler EndOfPart;
        /// <summary>
        /// Raises the <see cref="EndOfPart">EndOfPart</see> event.
        /// </summary>
        /// <param name="e">An <see cref="EndOfPartEventArgs">EndOfPartEventArgs</see> that contains the event data.</param>
        protected void OnEndOfPart(EndOfPartEventArgs e)
        {
            // The event is raised only when the finished part is this instance. Events for other
            // parts sharing the same Sound are ignored.
            if (object.ReferenceEquals(e.Part, this))
            {
                if (EndOfPart != null)
                    EndOfPart(this, e);
            }
        }
    }

    /// <summary>
    /// Provides an event handler that raises the <see cref="SoundPart.EndOfPart">EndOfPart</see> event
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="EndOfPartEventArgs">EndOfPartEventArgs</see> that contains the event data.</param>
    public delegate void EndOfPartEventHandler(object sender, EndOfPartEventArgs e);

    /// <summary>
    /// Provides data for the <see cref="SoundPart.EndOfPart">EndOfPart</see> event.
    /// </summary>
    public class EndOfPartEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of this <see cref="EndOfPartEventArgs">EndOfPartEventArgs</see> class with
        /// the specified <see cref="SoundPart">SoundPart</see>.
        /// </summary>
        /// <param name="part">the <see cref="SoundPart">SoundPart</see>.</param>
        public EndOfPartEventArgs(SoundPart part)
        {
            this.Part = part;
        }

        /// <summary>
        /// Gets the <see cref="SoundPart">SoundPart</see> whose end is played.
        /// </summary>
        public SoundPart Part { get; private set; }
    }
}
