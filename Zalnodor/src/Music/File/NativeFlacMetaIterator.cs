/*
 * Wraps a libFLAC metadata iterator over a block chain supplied by the caller, who keeps ownership
 * of the chain. The constructor allocates and binds the iterator, and Dispose frees it and zeroes
 * the handle. Every public method checks that handle, the picture methods doing so through
 * getPictureBlock. Callers move with next and inspect the current block with getCurrentType or
 * getCurrentBody. They then either edit a Vorbis comment block in place through its pointer, or
 * insert or replace blocks at the current position. Each libFLAC failure becomes a
 * MusicFileException of type FLAC_InternalError carrying the file path, and a new block is deleted
 * if a failure happens before the chain takes it.
 */
using System;
using System.Collections.Generic;
using Zalnodor.Utility;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.File
{
	class NativeFlacMetaIterator : IDisposable
	{
		/// <summary>
		/// File path, used only to tag exceptions.
		/// </summary>
		private string _path;
		private IntPtr _iterator = IntPtr.Zero;

		private readonly string[] _commentSearchtable = new string[]{
			"TITLE", "TRACKNUMBER", "ALBUM", "ARTIST", "GENRE", "DATE", "ORGANIZATION", "PERFORMER"
		};

		public NativeFlacMetaIterator(IntPtr chain, string path)
		{
			_path = path;
			_iterator = LibFlacBridge.FLAC__metadata_iterator_new();
			// A zero handle means libFLAC could not allocate; this is reported as out-of-memory
			// inside a MusicFileException.
			if (_iterator == IntPtr.Zero) throw createException(new OutOfMemoryException("FLAC__metadata_iterator_new"));

			// The chain must outlive this iterator, which only points into it.
			LibFlacBridge.FLAC__metadata_iterator_init(_iterator, chain);
		}


		void IDisposable.Dispose()
		{
			// Zeroing the handle makes a second Dispose do nothing and makes later calls throw
			// InvalidOperationException.
			if (_iterator != IntPtr.Zero)
			{
				LibFlacBridge.FLAC__metadata_iterator_delete(_iterator);
				_iterator = IntPtr.Zero;
			}
		}

		/// <returns>読み込めたらtrue, EOFでfalse</returns>
		public bool next()
		{
			if (_iterator == IntPtr.Zero) throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::next() when not initialized"));
			// Returns false once the iterator is on the last block of the chain.
			return LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_iterator_next(_iterator));
		}

		public LibFlacBridge.FLAC__MetadataType getCurrentType()
		{
			if (_iterator == IntPtr.Zero) throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::getCurrentType() when not initialized"));
			return LibFlacBridge.FLAC__metadata_iterator_get_block_type(_iterator);
		}

		/// <summary>
		/// 今指しているブロックのメタデータへのデフォルトの参照を取得します。
		/// </summary>
		public void getCurrentBody(ref LibFlacBridge.FLAC__StreamMetadata data)
		{
			if (_iterator == IntPtr.Zero) throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::getCurrentBody() when not initialized"));
			// data is reset and then filled from the block pointer the iterator returns; the block
			// itself stays in the chain.
			data.initialize();
			data = CastUtility.Get<LibFlacBridge.FLAC__StreamMetadata>( LibFlacBridge.FLAC__metadata_iterator_get_block( _iterator ) );
		}

		/// <summary>
		/// 今指しているブロックのメタデータへのデフォルトの参照（ポインタ）を取得します。
		/// </summary>
		public IntPtr getCurrentBodyPtr()
		{
			if (_iterator == IntPtr.Zero) throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::getCurrentBody() when not initialized"));
			// Returns the chain's own block pointer, for in-place edits such as
			// replaceVorbisCommentField; the caller must not free it.
			return LibFlacBridge.FLAC__metadata_iterator_get_block(_iterator);
		}

		/// <summary>
		/// VORBIS_COMMENTタグのFIELDをVALUEに置き換える. VALUEが空ならFIELDを削除する.
		/// </summary>
		public void replaceVorbisCommentField(IntPtr block, string field, string value)
		{
			if (_iterator == IntPtr.Zero) throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::replaceVorbisCommentField() when not initialized"));
			// An empty value deletes the field instead of writing an entry with nothing after the
			// equals sign.
			if (value.CompareTo("") == 0)
			{
				deleteVorbisCommentField(block, field);
			}
			else
			{
				changeVorbisCommentField(block, field, value);
			}
		}

		private void deleteVorbisCommentField(IntPtr block, string field)
		{
			using (var semField = new M_UTF8(field))
			{
				// Removes the first entry whose name matches. libFLAC returns -1 on failure; 0 (no
				// such entry) and 1 (removed) both pass.
				int nums = LibFlacBridge.FLAC__metadata_object_vorbiscomment_remove_entry_matching(block, semField.PTR);
				if (-1 == nums)
				{
					throw createException("FLAC__metadata_object_vorbiscomment_remove_entries_matching");
				}
			}
		}

		/// <summary>
		/// Replaces the first entry named field with a new NAME=value entry (all=0), and appends it
		/// when no such entry exists; with copy=1, libFLAC stores its own copy of the entry in the
		/// block.
		/// </summary>
		private void changeVorbisCommentField(IntPtr block, string field, string value)
		{
			using (var semField = new M_UTF8(field))
			{
				using (var semValue = new M_UTF8(value))
				{
					// メモリブロック生成
					LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry entry = new LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry();
					// Builds the NAME=value entry from the two UTF-8 buffers, which are disposed
					// when the using blocks end.
					if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_object_vorbiscomment_entry_from_name_value_pair(ref entry, semField.PTR, semValue.PTR)))
					{
						throw createException("FLAC__metadata_object_vorbiscomment_entry_from_name_value_pair");
					}

					// 置き換え
					if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_object_vorbiscomment_replace_comment(block, entry, 0, 1)))
					{
						throw createException("FLAC__metadata_object_vorbiscomment_replace_comment");
					}
				}
			}
		}

		private MusicFileException createException(string message)
		{
			// An IOException with an HRESULT of 0 carries the name of the libFLAC function that
			// failed and becomes the inner exception.
			return createException(new System.IO.IOException(message, 0));
		}

		private MusicFileException createException(Exception e)
		{
			// The type name of this class is passed along with the path, so the log shows where
			// the error came from.
			return new MusicFileException(_path, MusicFileException.ErrorType.FLAC_InternalError, this.GetType().ToString(), e);
		}

		public void appendVorbisComment(KeyValuePair<string, string>[] comments)
		{
			if (_iterator == IntPtr.Zero) throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::getCurrentBody() when not initialized"));
			// A fresh VORBIS_COMMENT block receives all the pairs and then goes into the chain
			// after the current block in one step; the pairs are not merged into any existing
			// comment block.
			IntPtr block = LibFlacBridge.FLAC__metadata_object_new(LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_VORBIS_COMMENT);
			if (block == IntPtr.Zero)
			{
				throw createException( new OutOfMemoryException("FLAC__metadata_object_new"));
			}

			try
			{
				for (int i = 0; i < comments.Length; ++i)
				{
					using (var semKey = new M_UTF8(comments[i].Key))
					{
						using (var semValue = new M_UTF8(comments[i].Value))
						{
							LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry entry = new LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry();
							if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_object_vorbiscomment_entry_from_name_value_pair(ref entry, semKey.PTR, semValue.PTR)))
							{
								throw createException("FLAC__metadata_object_vorbiscomment_entry_from_name_value_pair");
							}

							// copy=1 makes libFLAC keep its own copy of each entry in the block.
							if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_object_vorbiscomment_append_comment(block, entry, 1)))
							{
								throw createException("FLAC__metadata_object_vorbiscomment_append_comment");
							}
						}
					}
				}

				// The chain owns the block only after this call succeeds; until then it belongs to
				// this method.
				if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_iterator_insert_block_after(_iterator, block)))
				{
					throw createException("FLAC__metadata_iterator_insert_block_after");
				}
			}
			catch (MusicFileException e)
			{
				// Only a MusicFileException triggers the delete; the block is freed and the same
				// exception is rethrown.
				LibFlacBridge.FLAC__metadata_object_delete(block);
				throw e;
			}
		}

		private IntPtr getPictureBlock(string mimeType, string description, byte[] data)
		{
			if (_iterator == IntPtr.Zero) throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::setPicture() when not initialized"));
			// New PICTURE block; on success the caller owns it until it is put into the chain.
			IntPtr block = LibFlacBridge.FLAC__metadata_object_new(LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_PICTURE);
			if (block == IntPtr.Zero)
			{
				throw createException(new OutOfMemoryException("FLAC__metadata_object_new"));
			}

			try
			{
				using (M_UTF8 semMimeType = new M_UTF8(mimeType))
				{
					using (M_UTF8 semDesc = new M_UTF8(description))
					{
						// MIME
						if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_object_picture_set_mime_type(block, semMimeType.PTR, 1)))
						{
							throw createException("FLAC__metadata_object_picture_set_mime_type");
						}

						// 説明文
						if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_object_picture_set_description(block, semDesc.PTR, 1)))
						{
							throw createException("FLAC__metadata_object_picture_set_description");
						}

						// データ
						using (M_BYTES semData = new M_BYTES(data))
						{
							// The length is the managed array length cast to UInt32. Because copy
							// is 1 in each setter, the M_BYTES and M_UTF8 buffers can be disposed
							// once the setters return.
							if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_object_picture_set_data(block, semData.PTR, (UInt32)semData.BYTES.Length, 1)))
							{
								throw createException("FLAC__metadata_object_picture_set_data");
							}
						}
						return block;
					}
				}
			}
			catch (MusicFileException e)
			{
				LibFlacBridge.FLAC__metadata_object_delete(block);
				throw e;
			}
		}

		public void replacePicture(string mimeType, string description, byte[] data)
		{
			// Stays zero if getPictureBlock throws, because that method has already deleted its
			// own block; the catch then has nothing to free.
			IntPtr block = IntPtr.Zero;

			try
			{
				block = getPictureBlock(mimeType, description, data);
				// Puts the new picture in place of the block at the current position, so the
				// iterator must already be on the block to be replaced.
				if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_iterator_set_block(_iterator, block)))
				{
					throw createException("FLAC__metadata_iterator_set_block");
				}
			}
			catch (MusicFileException e)
			{
				if (block != IntPtr.Zero)
				{
					LibFlacBridge.FLAC__metadata_object_delete(block);
				}
				throw e;
			}
		}

		public void appendPicture(string mimeType, string description, byte[] data)
		{
			IntPtr block = IntPtr.Zero;
			try
			{
				block = getPictureBlock(mimeType, description, data);
				// The picture goes after the current block, leaving existing pictures in place.
				if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_iterator_insert_block_after(_iterator, block)))
				{
					throw createException("FLAC__metadata_iterator_insert_block_after");
				}
			}
			catch (MusicFileException e)
			{
				if (block != IntPtr.Zero)
				{
					LibFlacBridge.FLAC__metadata_object_delete(block);
				}
				throw e;
			}
		}
	}

}
