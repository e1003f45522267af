/*
 * Declares bindings to a native FLAC metadata library, along with managed versions of its C enums,
 * structs and I/O callback signatures. Callers check IsAvaliable, which probes the library by
 * creating and deleting a metadata chain. They then work with chain and iterator handles as raw
 * IntPtr values. A native block is read into FLAC__StreamMetadata, whose BODY keeps a fixed
 * 160-byte buffer; the typed properties reinterpret that buffer through unmanaged scratch memory.
 * Integer results from native calls are C booleans tested with IsSuccess, and FLAC__IOCallbacks
 * lets managed code supply the library's reads, writes and seeks.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using Zalnodor.Music.File;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.File
{
	internal class LibFlacBridge
	{
		#region Constants
		/// <summary>
		/// Values must match the native enum and come only from member order starting at zero, so
		/// STREAMINFO is 0 and VORBIS_COMMENT is 4; reordering or inserting a member would shift
		/// every later value.
		/// </summary>
		public enum FLAC__MetadataType : uint
		{
			FLAC__METADATA_TYPE_STREAMINFO = 0,
			FLAC__METADATA_TYPE_PADDING,
			FLAC__METADATA_TYPE_APPLICATION,
			FLAC__METADATA_TYPE_SEEKTABLE,
			FLAC__METADATA_TYPE_VORBIS_COMMENT,
			FLAC__METADATA_TYPE_CUESHEET,
			FLAC__METADATA_TYPE_PICTURE,
			FLAC__METADATA_TYPE_UNDEFINED
		}

		/// <summary>
		/// The same positional numbering applies here: FRONT_COVER is 3, PUBLISHER_LOGOTYPE is 20,
		/// and UNDEFINED is 21.
		/// </summary>
		public enum FLAC__StreamMetadata_Picture_Type
		{
			FLAC__STREAM_METADATA_PICTURE_TYPE_OTHER = 0,
			FLAC__STREAM_METADATA_PICTURE_TYPE_FILE_ICON_STANDARD,
			FLAC__STREAM_METADATA_PICTURE_TYPE_FILE_ICON,
			FLAC__STREAM_METADATA_PICTURE_TYPE_FRONT_COVER,
			FLAC__STREAM_METADATA_PICTURE_TYPE_BACK_COVER,
			FLAC__STREAM_METADATA_PICTURE_TYPE_LEAFLET_PAGE,
			FLAC__STREAM_METADATA_PICTURE_TYPE_MEDIA,
			FLAC__STREAM_METADATA_PICTURE_TYPE_LEAD_ARTIST,
			FLAC__STREAM_METADATA_PICTURE_TYPE_ARTIST,
			FLAC__STREAM_METADATA_PICTURE_TYPE_CONDUCTOR,
			FLAC__STREAM_METADATA_PICTURE_TYPE_BAND,
			FLAC__STREAM_METADATA_PICTURE_TYPE_COMPOSER,
			FLAC__STREAM_METADATA_PICTURE_TYPE_LYRICIST,
			FLAC__STREAM_METADATA_PICTURE_TYPE_RECORDING_LOCATION,
			FLAC__STREAM_METADATA_PICTURE_TYPE_DURING_RECORDING,
			FLAC__STREAM_METADATA_PICTURE_TYPE_DURING_PERFORMANCE,
			FLAC__STREAM_METADATA_PICTURE_TYPE_VIDEO_SCREEN_CAPTURE,
			FLAC__STREAM_METADATA_PICTURE_TYPE_FISH,
			FLAC__STREAM_METADATA_PICTURE_TYPE_ILLUSTRATION,
			FLAC__STREAM_METADATA_PICTURE_TYPE_BAND_LOGOTYPE,
			FLAC__STREAM_METADATA_PICTURE_TYPE_PUBLISHER_LOGOTYPE,
			FLAC__STREAM_METADATA_PICTURE_TYPE_UNDEFINED
		}

		/// <summary>
		/// Read through FLAC__metadata_chain_status after a chain call fails; OK is 0 and
		/// WRONG_WRITE_CALL is 15, again by position.
		/// </summary>
		public enum FLAC__Metadata_ChainStatus : uint
		{
			FLAC__METADATA_CHAIN_STATUS_OK = 0,
			FLAC__METADATA_CHAIN_STATUS_ILLEGAL_INPUT,
			FLAC__METADATA_CHAIN_STATUS_ERROR_OPENING_FILE,
			FLAC__METADATA_CHAIN_STATUS_NOT_A_FLAC_FILE,
			FLAC__METADATA_CHAIN_STATUS_NOT_WRITABLE,
			FLAC__METADATA_CHAIN_STATUS_BAD_METADATA,
			FLAC__METADATA_CHAIN_STATUS_READ_ERROR,
			FLAC__METADATA_CHAIN_STATUS_SEEK_ERROR,
			FLAC__METADATA_CHAIN_STATUS_WRITE_ERROR,
			FLAC__METADATA_CHAIN_STATUS_RENAME_ERROR,
			FLAC__METADATA_CHAIN_STATUS_UNLINK_ERROR,
			FLAC__METADATA_CHAIN_STATUS_MEMORY_ALLOCATION_ERROR,
			FLAC__METADATA_CHAIN_STATUS_INTERNAL_ERROR,
			FLAC__METADATA_CHAIN_STATUS_INVALID_CALLBACKS,
			FLAC__METADATA_CHAIN_STATUS_READ_WRITE_MISMATCH,
			FLAC__METADATA_CHAIN_STATUS_WRONG_WRITE_CALL
		}
		#endregion
		/******** Scope of DLL Access******/
		#region DLL Import

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr FLAC__metadata_chain_new();

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void FLAC__metadata_chain_delete(IntPtr chain);

		/// <summary>
		/// Returns a C boolean, so test it with IsSuccess and query FLAC__metadata_chain_status for
		/// the reason on failure. The delegates inside callbacks are marshaled as function
		/// pointers, so those delegate objects must stay referenced while native code can call
		/// them.
		/// </summary>
		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_chain_read_with_callbacks(IntPtr chain, IntPtr handle, FLAC__IOCallbacks callbacks);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr FLAC__metadata_iterator_new();

		/// <summary>
		/// Binds an iterator from FLAC__metadata_iterator_new to a chain; the navigation and block
		/// calls below assume this binding has been made.
		/// </summary>
		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void FLAC__metadata_iterator_init(IntPtr iterator, IntPtr chain);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_iterator_prev(IntPtr iterator);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_iterator_next(IntPtr iterator);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void FLAC__metadata_iterator_delete(IntPtr iterator);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern FLAC__Metadata_ChainStatus FLAC__metadata_chain_status(IntPtr chain);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern FLAC__MetadataType FLAC__metadata_iterator_get_block_type(IntPtr iterator);

		/// <summary>
		/// Returns a pointer to a native block; marshal it into FLAC__StreamMetadata to read its
		/// header, then use the type field to pick a BODY property.
		/// </summary>
		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr FLAC__metadata_iterator_get_block(IntPtr iterator);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_iterator_set_block(IntPtr iterator, IntPtr block);

		/// <summary>
		/// replace_with_padding is a C boolean carried as an int, where nonzero means true.
		/// </summary>
		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_iterator_delete_block(IntPtr iterator, int replace_with_padding);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_iterator_insert_block_before(IntPtr iterator, IntPtr block);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_iterator_insert_block_after(IntPtr iterator, IntPtr block);
		
		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void FLAC__metadata_chain_sort_padding(IntPtr chain);
		
		/// <summary>
		/// use_padding is a C boolean carried as an int, and the result goes through IsSuccess like
		/// the other chain calls.
		/// </summary>
		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_chain_write_with_callbacks(IntPtr chain, int use_padding, IntPtr handle, FLAC__IOCallbacks callbacks);
		
		/// <summary>
		/// A nonzero result means that writing with the same use_padding needs the tempfile variant
		/// below instead of the plain callback write.
		/// </summary>
		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_chain_check_if_tempfile_needed(IntPtr chain, int use_padding);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_chain_write_with_callbacks_and_tempfile(IntPtr chain, int use_padding, IntPtr handle, FLAC__IOCallbacks callbacks, IntPtr temp_handle, FLAC__IOCallbacks temp_callbacks);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr FLAC__metadata_object_new(FLAC__MetadataType type);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr FLAC__metadata_object_clone(IntPtr obj);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void FLAC__metadata_object_delete(IntPtr obj);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_set_vendor_string(IntPtr obj, FLAC__StreamMetadata_VorbisComment_Entry entry, int copy);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_resize_comments(IntPtr obj, uint new_num_comments);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_set_comment(IntPtr obj, uint comment_num, FLAC__StreamMetadata_VorbisComment_Entry entry, int copy);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_insert_comment(IntPtr obj, uint comment_num, FLAC__StreamMetadata_VorbisComment_Entry entry, int copy);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_append_comment(IntPtr obj, FLAC__StreamMetadata_VorbisComment_Entry entry, int copy);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_replace_comment(IntPtr obj, FLAC__StreamMetadata_VorbisComment_Entry entry, int all, int copy);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_delete_comment(IntPtr obj, uint comment_num);

		/// <summary>
		/// Unlike the other entry calls, this one takes the entry by ref because the native side
		/// fills in its length and pointer; field_name and field_value are pointers to C strings
		/// prepared by the caller.
		/// </summary>
		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_entry_from_name_value_pair(ref FLAC__StreamMetadata_VorbisComment_Entry entry, IntPtr field_name, IntPtr field_value);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_entry_to_name_value_pair(FLAC__StreamMetadata_VorbisComment_Entry entry, IntPtr field_name, IntPtr field_value);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_entry_matches(FLAC__StreamMetadata_VorbisComment_Entry entry, IntPtr field_name, uint field_name_length);

		/// <summary>
		/// Returns a comment position rather than a success flag, so it must not be passed to
		/// IsSuccess; offset is the comment index where the search starts.
		/// </summary>
		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_find_entry_from(IntPtr obj, uint offset, IntPtr field_name);
		
		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_remove_entry_matching(IntPtr obj, IntPtr field_name);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_vorbiscomment_remove_entries_matching(IntPtr obj, IntPtr filed_name);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_picture_set_mime_type(IntPtr obj, IntPtr mime_type, int copy);
		
		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_picture_set_description(IntPtr obj, IntPtr description, int copy);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_picture_set_data(IntPtr obj, IntPtr data, uint length, int copy);

		[DllImport("SDHFLAC.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int FLAC__metadata_object_picture_is_legal(IntPtr obj, IntPtr violation);
		#endregion

		/// <summary>
		/// Probes the native library by creating and immediately deleting a metadata chain. Only
		/// DllNotFoundException is turned into _isAvailable = false. Any other load or entry-point
		/// failure propagates to the caller, and so does the MusicFileException thrown for a null
		/// chain. After one successful probe, later calls return at once.
		/// </summary>
		public static void Initialize()
		{
			if (_isAvailable)
			{
				return;
			}

			try
			{
				IntPtr ptr = LibFlacBridge.FLAC__metadata_chain_new();
				if (ptr == IntPtr.Zero)
				{
					throw new MusicFileException(
						"",
						MusicFileException.ErrorType.FLAC_InternalError,
						"LibFlacBridge::Initialize()",
						new OutOfMemoryException("FLAC__metadata_chain_new"));
				}
				// The probe chain is deleted before success is recorded, so the check leaves no
				// native chain allocated.
				FLAC__metadata_chain_delete(ptr);
				_isAvailable = true;
			}
			catch (DllNotFoundException)
			{
				_isAvailable = false;
			}
		}

		/// <summary>
		/// The getter reruns Initialize whenever the flag is false, so a missing library is probed
		/// again on every access instead of being remembered as absent.
		/// </summary>
		public static bool IsAvaliable
		{
			get
			{
				if (!LibFlacBridge._isAvailable)
				{
					LibFlacBridge.Initialize();
				}
				return _isAvailable;
			}
		}

		/// <summary>
		/// Native calls return C booleans: IsSuccess(1) and IsSuccess(-1) are true, and
		/// IsSuccess(0) is false.
		/// </summary>
		public static bool IsSuccess(int result)
		{
			return (result != 0);
		}

		#region Private Members
		/// <summary>
		/// Written only by Initialize and read by IsAvaliable; it is static, so one probe result is
		/// shared by every caller.
		/// </summary>
		private static bool _isAvailable = false;

		#endregion

		#region FLAC Member Classes
		/// <summary>
		/// Field order must follow the native callback table: read, write, seek, tell, eof, close.
		/// Each delegate is marshaled as a Cdecl function pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__IOCallbacks
		{
			public FLAC__IOCallback_Read read;
			public FLAC__IOCallback_Write write;
			public FLAC__IOCallback_Seek seek;
			public FLAC__IOCallback_Tell tell;
			public FLAC__IOCallback_Eof eof;
			public FLAC__IOCallback_Close close;
		}
		/// <summary>
		/// The header is type, is_last, length and the padding int, 16 bytes in all, and BODY's 160
		/// bytes of the type-specific union follow it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata
		{
			public FLAC__MetadataType type;
			public int is_last;
			public uint length;
			private int dummy; //for coexistence with C++
			public BODY body;

			/// <summary>
			/// Allocates the buffer on this instance's own body field and then returns a copy. Call
			/// it on a fresh instance before using any BODY property; otherwise get and set throw
			/// InvalidOperationException.
			/// </summary>
			public FLAC__StreamMetadata initialize()
			{
				body.initialize();
				return this;
			}
		}
		/// <summary>
		/// Holds the native union as raw bytes, and every property reinterprets the start of the
		/// same buffer, so setting one overwrites what the others read. Because the byte array is a
		/// reference, copies of a BODY share one buffer, and a set through any copy is seen by all
		/// of them.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct BODY
		{
			private const int BODY_SIZE = 160;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = BODY_SIZE)]
			private byte[] body;
			public BODY initialize()
			{
				// The buffer is created at exactly BODY_SIZE so it matches the SizeConst that the
				// marshaler uses for this field.
				body = new byte[BODY_SIZE];
				return this;
			}
			#region Properties
			public FLAC__StreamMetadata_StreamInfo stream_info
			{
				get { return this.get<FLAC__StreamMetadata_StreamInfo>(); }
				set { this.set<FLAC__StreamMetadata_StreamInfo>(value); }
			}

			public FLAC__StreamMetadata_Padding padding
			{
				get { return this.get<FLAC__StreamMetadata_Padding>(); }
				set { this.set<FLAC__StreamMetadata_Padding>(value); }
			}

			public FLAC__StreamMetadata_Application application
			{
				get { return this.get<FLAC__StreamMetadata_Application>(); }
				set { this.set<FLAC__StreamMetadata_Application>(value); }
			}

			public FLAC__StreamMetadata_SeekTable seek_table
			{
				get { return this.get<FLAC__StreamMetadata_SeekTable>(); }
				set { this.set<FLAC__StreamMetadata_SeekTable>(value); }
			}

			/// <summary>
			/// Each get decodes the bytes again into a fresh struct, so edits to the returned value
			/// have no effect until it is assigned back through the setter.
			/// </summary>
			public FLAC__StreamMetadata_VorbisComment vorbis_comment
			{
				get { return this.get<FLAC__StreamMetadata_VorbisComment>(); }
				set { this.set<FLAC__StreamMetadata_VorbisComment>(value); }
			}

			public FLAC__StreamMetadata_CueSheet cuesheet
			{
				get { return this.get<FLAC__StreamMetadata_CueSheet>(); }
				set { this.set<FLAC__StreamMetadata_CueSheet>(value); }
			}

			public FLAC__StreamMetadata_Picture picture
			{
				get { return this.get<FLAC__StreamMetadata_Picture>(); }
				set { this.set<FLAC__StreamMetadata_Picture>(value); }
			}

			public FLAC__StreamMetadata_Unknown unknown
			{
				get { return this.get<FLAC__StreamMetadata_Unknown>(); }
				set { this.set<FLAC__StreamMetadata_Unknown>(value); }
			}
			#endregion

			#region Method
			/// <summary>
			/// Copies the first Marshal.SizeOf(T) bytes of the buffer into unmanaged scratch memory
			/// and marshals them into a new T. For FLAC__StreamMetadata_StreamInfo that size is 56:
			/// seven uints take 28 bytes, total_samples is aligned to offset 32 and ends at 40, and
			/// md5sum adds 16.
			/// </summary>
			private T get<T>()
			{
				//before any methods return, any allocated memory must be freed.
				IntPtr temp = IntPtr.Zero;
				// The lambda frees the scratch block only if it was allocated, which covers both
				// the throw before allocation and the normal return after it.
				using (var d = new Zalnodor.Utility.InstantDisposer(() =>
				{
					if (temp != IntPtr.Zero)
						Marshal.FreeHGlobal(temp);
				}))
				{

					if (body == null)
						throw new InvalidOperationException("Call FLAC__StreamMetadata::initialize before accesses by each properties.");

					// T must be no larger than BODY_SIZE, because Marshal.Copy refuses to read
					// past the end of the 160-byte array.
					int size = Marshal.SizeOf(typeof(T));
					temp = Marshal.AllocHGlobal(size);
					Marshal.Copy(body, 0, temp, size);
					// Pointer fields in T come back as raw IntPtr values into native memory;
					// nothing they point at is copied.
					T res = (T)Marshal.PtrToStructure(temp, typeof(T));
					return res;
				}
			}

			/// <summary>
			/// Marshals value into scratch memory and copies its bytes over the start of the
			/// buffer; bytes beyond Marshal.SizeOf(T) keep their old contents.
			/// </summary>
			private void set<T>(T value)
			{
				IntPtr temp = IntPtr.Zero;
				using (var d = new Zalnodor.Utility.InstantDisposer(() =>
				{
					if (temp != IntPtr.Zero)
						Marshal.FreeHGlobal(temp);
				}))
				{
					if (body == null)
						throw new InvalidOperationException("Call FLAC__StreamMetadata::initialize before accesses by each properties.");

					int size = Marshal.SizeOf(typeof(T));
					temp = Marshal.AllocHGlobal(size);
					// fDeleteOld is false because the scratch block was just allocated and holds
					// no earlier structure to release.
					Marshal.StructureToPtr(value, temp, false);
					Marshal.Copy(temp, body, 0, size);
				}
			}
			#endregion


		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata_Application
		{
			// The ID of the application seems to be a 4-bytes array.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public byte[] id;
			public IntPtr data;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata_CueSheet
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
			public char[] media_catalog_number;
			public UInt64 lead_in;
			public int is_cd;
			public uint num_tracks;
			public IntPtr tracks;			// FLAC__StreamMetadata_CueSheet_Track*
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata_CueSheet_Index
		{
			public UInt64 offset;
			public byte number;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata_CueSheet_Track
		{
			public ulong	offset;
			public byte		number;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
			public char[]	isrc;
			public uint		type_pre_emphasis; // bit 7:1 is_audio, 6:1 pre_emphasis, 5-0 reserved
			public byte		num_indices;
			// 3 bytes gap here.
			public IntPtr	indices; // FLAC__StreamMetadata_CueSheet_Index*
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata_Padding
		{
			public int dummy; //0 bytes for FLAC, however C++ recognized as 1 byte because of it's class nature.
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata_Picture
		{
			public FLAC__StreamMetadata_Picture_Type type;
			public IntPtr mime_type; // C string
			public IntPtr description; // Unicode string
			public uint width;
			public uint height;
			public uint depth;
			public uint colors;
			/// <summary>
			/// data_length is the byte count at data, so the picture bytes can be copied with
			/// Marshal.Copy from data for this many bytes.
			/// </summary>
			public uint data_length;
			public IntPtr data; // pointer to actual data
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata_SeekPoint
		{
			public ulong sample_number; //? seems to be a garbage
			public ulong stream_offset;
			public uint frame_samples;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata_SeekTable
		{
			/// <summary>
			/// num_points is the element count at points; walk them by advancing
			/// Marshal.SizeOf(FLAC__StreamMetadata_SeekPoint) bytes per entry.
			/// </summary>
			public uint num_points;
			public IntPtr points; //FLAC__StreamMetadata_SeekPoint* ... exported as IntPtr for flexibility.
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata_StreamInfo
		{
			public uint min_blocksize;
			public uint max_blocksize;
			public uint min_framesize;
			public uint max_framesize;
			public uint sample_rate;
			public uint channels;
			public uint bits_per_sample;
			public UInt64 total_samples;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] md5sum;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata_Unknown
		{
			public IntPtr data;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata_VorbisComment
		{
			/// <summary>
			/// vendor_string is embedded by value, so this struct starts with that entry's length
			/// and pointer.
			/// </summary>
			public FLAC__StreamMetadata_VorbisComment_Entry vendor_string;
			public uint num_comments;
			/// <summary>
			/// num_comments entries lie back to back at comments, and each can be marshaled as
			/// FLAC__StreamMetadata_VorbisComment_Entry.
			/// </summary>
			public IntPtr comments; //FLAC__StreamMetadata_VorbisComment_Entry*
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct FLAC__StreamMetadata_VorbisComment_Entry
		{
			/// <summary>
			/// length is the byte count at entry, so the text can be copied with Marshal.Copy and
			/// decoded with a known length.
			/// </summary>
			public uint length;
			public IntPtr entry; // C String
		}
		#endregion

		#region Managed delegate bindings declaration
		#region IOCallbacks
		/// <summary>
		/// These delegate types are what FLAC__IOCallbacks carries, and their handle argument is
		/// the IntPtr the caller passed as handle to the chain read or write call.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int FLAC__IOCallback_Close(IntPtr handle);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int FLAC__IOCallback_Eof(IntPtr handle);

		/// <summary>
		/// Mirrors fread: it fills the buffer at ptr and returns how many items of size bytes were
		/// actually read, out of nmemb requested.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate UIntPtr FLAC__IOCallback_Read(IntPtr ptr, UIntPtr size, UIntPtr nmemb, IntPtr handle);

		/// <summary>
		/// whence follows the stdio convention: 0 seeks from the start, 1 from the current
		/// position, and 2 from the end.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int FLAC__IOCallback_Seek(IntPtr handle, long offset, int whence);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate long FLAC__IOCallback_Tell(IntPtr handle);

		/// <summary>
		/// Mirrors fwrite: it takes size * nmemb bytes from ptr and returns the count of whole
		/// items written.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate UIntPtr FLAC__IOCallback_Write(IntPtr ptr, UIntPtr size, UIntPtr nmemb, IntPtr handle);
		#endregion

		#endregion
	}
}
