// Stand-in for the request types of the AMG Lasso SDK (AMG.Lasso.dll): the objects looked up (Track, Album,
// Performer, CdToc), the masks and the requests that Engine.LookupXml sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace AMG.Lasso
{
	public enum AlbumMasks { FullAlbum }
	public enum PerformerMasks { FullPerformer }
	public enum PerformerType { Artist }

	public class Track
	{
		internal readonly string Id;
		public Track(string id) { Id = id; }
	}

	public class Album
	{
		internal readonly string Id;
		public Album(string id) { Id = id; }
	}

	public class Performer
	{
		internal readonly string Id;
		public Performer(string id) { Id = id; }
	}

	/// <summary>A disc's table of contents: the track start offsets and the lead-out, in frames.</summary>
	public class CdToc
	{
		internal readonly int[] Offsets;
		CdToc(int[] offsets) { Offsets = offsets; }

		/// <summary>Reads offsets separated by spaces or '+' (at least one track and the lead-out).</summary>
		public static CdToc FromString(string toc)
		{
			var list = new List<int>();
			foreach (string s in (toc ?? string.Empty).Split(new[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int n;
				if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) || n < 0)
					throw new ArgumentException("Invalid CD TOC: " + toc);
				list.Add(n);
			}
			if (list.Count < 2) throw new ArgumentException("Invalid CD TOC: " + toc);
			return new CdToc(list.ToArray());
		}
	}

	/// <summary>Common part of every request: its kind, language and body.</summary>
	public abstract class Request
	{
		public CultureInfo Language { get; set; }
		internal abstract string Kind { get; }
		internal abstract void WriteBody(XmlWriter w);
	}

	public class TrackRequest : Request
	{
		readonly Fingerprint fp;
		readonly Track track;
		public TrackRequest(Fingerprint fp) { this.fp = fp; }
		public TrackRequest(Track track) { this.track = track; }
		internal override string Kind { get { return "track"; } }
		internal override void WriteBody(XmlWriter w)
		{
			if (track != null) { w.WriteElementString("trackID", track.Id); return; }
			fp.Write(w);
		}
	}

	public class AlbumRequest : Request
	{
		readonly Album album;
		readonly CdToc toc;
		public AlbumMasks Mask { get; set; }
		public AlbumRequest(Album album) { this.album = album; }
		public AlbumRequest(CdToc toc) { this.toc = toc; }
		internal override string Kind { get { return "album"; } }
		internal override void WriteBody(XmlWriter w)
		{
			w.WriteElementString("mask", Mask.ToString());
			if (album != null) w.WriteElementString("albumID", album.Id);
			else w.WriteElementString("toc", string.Join(" ", Array.ConvertAll(toc.Offsets, o => o.ToString(CultureInfo.InvariantCulture))));
		}
	}

	public class AlbumTracksRequest : Request
	{
		readonly Track[] tracks;
		public AlbumMasks Mask { get; set; }
		public AlbumTracksRequest(Track[] tracks) { this.tracks = tracks; }
		internal override string Kind { get { return "albumsFromTracks"; } }
		internal override void WriteBody(XmlWriter w)
		{
			w.WriteElementString("mask", Mask.ToString());
			foreach (Track t in tracks) w.WriteElementString("trackID", t.Id);
		}
	}

	public class PerformerRequest : Request
	{
		readonly PerformerType type;
		readonly Performer performer;
		public PerformerMasks Mask { get; set; }
		public PerformerRequest(PerformerType type, Performer performer) { this.type = type; this.performer = performer; }
		internal override string Kind { get { return "performer"; } }
		internal override void WriteBody(XmlWriter w)
		{
			w.WriteElementString("mask", Mask.ToString());
			w.WriteElementString("type", type.ToString());
			w.WriteElementString("performerID", performer.Id);
		}
	}
}
