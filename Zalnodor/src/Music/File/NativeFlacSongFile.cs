/*
 * Exposes a FLAC file on disk as an ISongFile, handing tag reads, tag writes and duration lookups
 * to a NativeFlacMetaEditor and PCM decoding to a NativeFlacStream. Only the path is kept, so each
 * call opens the file afresh and nothing stays open between calls.
 */
using System;
using Zalnodor.Music.Types;
using System.IO;

namespace Zalnodor.Music.File
{
    class NativeFlacSongFile : ISongFile
    {
        private string _path;

        public NativeFlacSongFile(string path)
        {
            _path = path;
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public string filePath { get { return _path; } }

        /// <summary>
        /// 曲情報の読み込み
        /// </summary>
        /// <returns>曲情報</returns>
        public ISongInfo readSongInfo()
        {
            // The using block disposes the editor once the info is returned, releasing the file
            // before the caller continues.
            using (IMetaEditor em = new NativeFlacMetaEditor(_path)) {
                return em.getSongInfo();
            }
        }

        /// <summary>
        /// 指定した曲情報をファイルに書き出す
        /// </summary>
        /// <param name="info"></param>
        public void writeSongInfo(ISongInfo info)
        {
            using (IMetaEditor em = new NativeFlacMetaEditor(_path)) {
                em.setSongInfo(info);
            }
        }

        /// <summary>
        /// 曲情報再構築
        /// </summary>
        /// <param name="info"></param>
        public void restoructSongInfo(ISongInfo info) { throw new NotSupportedException(); }

        /// <summary>
        /// 曲情報削除
        /// </summary>
        public void removeSongInfo() { throw new NotSupportedException(); }

        /// <summary>
        /// PCMを取得する
        /// </summary>
        /// <returns></returns>
        public BinaryReader getPCMReader()
        {
            try {
                // The caller owns the returned reader; disposing it also closes the
                // NativeFlacStream beneath it.
                return new BinaryReader(new NativeFlacStream(_path));
            } catch (IOException err) {
                // Any IOException, not only a missing file, is reported as FileNotFound, with the
                // original error kept as the inner exception.
                throw new MusicFileException(_path, MusicFileException.ErrorType.FileNotFound, "NativeFlacSong::getPCMReader()", err);
            }
        }

        /// <summary>
        /// PCMを取得する
        /// </summary>
        /// <returns></returns>
        public BinaryReader getPCMReaderEx(
            int outputSampleRate,
            int outputSampleBit,
            int outputSampleCh)
        {
            return null;
        }

        /// <summary>
        /// 曲時間を計算して返す
        /// </summary>
        /// <returns>曲時間[sec]</returns>
        public double getFineDuration()
        {
            // The duration is in seconds, as a double, so a fractional song length is kept.
            using (IMetaEditor em = new NativeFlacMetaEditor(_path)) {
                return em.getStrictSongTime();
            }
        }
    }
}
