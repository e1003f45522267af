using System;
using System.Collections.Generic;
using System.Linq;

namespace SounDecoder.Sounds
{
	/// <summary>
	/// Provides the base class for original implementation of playing audio.
	/// </summary>
	public abstract class Sound : IDisposable
	{
		/// <summary>
		/// The sound owns the bound decoders and disposes them with itself.
		/// </summary>
		List<SoundDecoder> decoders;

		/// <summary>
		/// When implemented in a class, Gets or sets the current position of the sound.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="Position"/> is out of range.</exception>
		public abstract long Position { get; set; }
		/// <summary>
		/// When implemented in a class, Gets a value indicating whether the sound is playing.
		/// </summary>
		public abstract bool Playing { get; }

		/// <summary>
		/// When implemented in a class, plays the sound.
		/// </summary>
		/// <exception cref="InvalidOperationException">The operation cannot be performed at this time.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public abstract void Play();
		/// <summary>
		/// When implemented in a class, stops playing the sound.
		/// </summary>
		/// <exception cref="InvalidOperationException">The operation cannot be performed at this time.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public abstract void Stop();

		/// <summary>
		/// When implemented in a class, Gets or sets the volume of the sound.
		/// </summary>
		/// <exception cref="InvalidOperationException">The property value is set at the time that the implementing class does not allow.</exception>
		/// <exception cref="ArgumentException">The property value is invalid.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public abstract double Volume { get; set; }
		/// <summary>
		/// When implemented in a class, Gets the maximum supported volume.
		/// </summary>
		/// <exception cref="InvalidOperationException"><see cref="Decoders"/> is empty.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public abstract double MaxVolume { get; }
		/// <summary>
		/// When implemented in a class, Gets or sets the positions in stereo.
		/// </summary>
		/// <exception cref="InvalidOperationException">The property value is set at the time that the implementing class does not allow.</exception>
		/// <exception cref="ArgumentException">The property value is invalid.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public abstract double Pan { get; set; }
		/// <summary>
		/// When implemented in a class, Gets or sets the coefficient of speed.
		/// </summary>
		/// <exception cref="InvalidOperationException">The property value is set at the time that the implementing class does not allow.</exception>
		/// <exception cref="ArgumentException">The property value is invalid.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public abstract double Speed { get; set; }
		/// <summary>
		/// Gets the minimum supported <see cref="Speed"/> value.
		/// </summary>
		/// <exception cref="InvalidOperationException"><see cref="Decoders"/> is empty.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public abstract double MinSpeed { get; }
		/// <summary>
		/// Gets the maximum supported <see cref="Speed"/> value.
		/// </summary>
		/// <exception cref="InvalidOperationException"><see cref="Decoders"/> is empty.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public abstract double MaxSpeed { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="Sound"/> class.
		/// </summary>
		protected Sound()
		{
			// The list exists from construction, so Bind never needs a null check before disposal.
			Disposed = false;
			decoders = new List<SoundDecoder>();
		}

		/// <summary>
		/// Finalizes an instance of the <see cref="Sound"/> class.
		/// </summary>
		~Sound()
		{
			Dispose(false);
		}

		/// <summary>
		/// Gets a value indicating whether the object is disposed.
		/// </summary>
		public bool Disposed { get; private set; }

		/// <summary>
		/// Releases all resources used by the current instance.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="Sound"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (Disposed) return;
			if (disposing)
			{
				// Bound decoders are disposed here, so callers must not keep using them after the
				// sound is disposed.
				foreach (var item in decoders)
				{
					item.Dispose();
				}
				decoders.Clear();
			}
			// The list is null after disposal on both paths. That is why members check Disposed
			// before touching it.
			decoders = null;
			Disposed = true;
		}

		/// <summary>
		/// Gets the decoders.
		/// </summary>
		/// <value>
		/// The audio data sources. All of them must have the same <see cref="SoundFormat"/> values and all of them must be opened.
		/// </value>
		public IList<SoundDecoder> Decoders
		{
			get
			{
				if (Disposed) throw new ObjectDisposedException("this");

				// The read-only view blocks adding decoders without Bind, but it still reflects
				// later binds.
				return decoders.AsReadOnly();
			}
		}

		/// <summary>
		/// Attachs the specified decoder.
		/// </summary>
		/// <param name="decoder">An opened object.</param>
		/// <exception cref="ArgumentException">The sound format does not match.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="decoder"/> is null.</exception>
		/// <exception cref="InvalidOperationException">The operation cannot be performed at this time.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public void Bind(SoundDecoder decoder)
		{
			// The null check runs before the disposed check, so a null argument throws
			// ArgumentNullException even on a disposed sound.
			if (decoder == null) throw new ArgumentNullException();
			if (Disposed) throw new ObjectDisposedException("this");
			// A decoder that is already bound is ignored rather than added twice.
			if (!decoders.Contains(decoder)) decoders.Add(decoder);
		}

		/// <summary>
		/// Gets the <see cref="SoundFormat"/> of the binded sound data.
		/// </summary>
		/// <exception cref="InvalidOperationException"><see cref="Decoders"/> is empty.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public SoundFormat Format
		{
			get
			{
				if (Disposed) throw new ObjectDisposedException("this");
				// With no decoder bound there is no format to report.
				if (decoders.Count == 0) throw new InvalidOperationException();

				// The first decoder stands for all of them, since bound decoders are required to
				// share one format. It throws if that decoder is not opened.
				return decoders[0].Format;
			}
		}

		EndOfPartEventHandler endOfPartHandler;
		protected internal event EndOfPartEventHandler EndOfPart
		{
			// Synchronized add and remove lock the instance, so concurrent subscriptions do not
			// lose handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				endOfPartHandler += value;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				endOfPartHandler -= value;
			}
		}

		protected void OnEndOfPart(EndOfPartEventArgs e)
		{
			// Handlers run synchronously on the calling thread. With no subscribers this does
			// nothing.
			if (endOfPartHandler != null) endOfPartHandler(this, e);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the sound plays back repeatedly.
		/// </summary>
		/// <value>
		/// true if the sound plays back repeatedly; otherwise, false.
		/// </value>
		/// <exception cref="InvalidOperationException">The property value is set at the time that the implementing class does not allow.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public virtual bool Looping { get; set; }
	}

}
