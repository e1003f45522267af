/*
 * Runs the inherited worker loop on one requested song at a time. PostAnalyzeRequest stores the ID
 * and resumes the thread; the GetAnalyzeFile override hands that ID out once, with target 0 and a
 * batch size of one. It then clears the ID, so the next lookup returns NoAnalysisFile and the
 * worker suspends itself.
 */
using Zalnodor.Music.Database;
using System.Windows.Forms;
using Zalnodor.Utility;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.Analyze
{
    public class PinpointAnalyze : BackgroundAnalyze
    {
        string _songID = string.Empty;

        public PinpointAnalyze(Form parent, IMasterDatabase2 dataBaseInstance)
            : base(parent, dataBaseInstance)
        {
            _threadName = "PinpointAnalyzeThread";
            // Replaces the tracer that the base constructor named with the base thread name.
            _trace = new Zalnodor.Utility.TraceObject(_threadName);
        }

        /// <summary>
        /// 個別解析対象ファイルを検索取得する
        /// </summary>
        /// <param name="fileInfo">解析ファイル情報</param>
        /// <returns>ファイルの検索状態</returns>
        protected override AnalysisFileStatus GetAnalyzeFile(ref BackgroundAnalyze.AnalyzeFileInfo fileInfo)
        {
            if (string.IsNullOrEmpty(_songID))
            {
                return AnalysisFileStatus.NoAnalysisFile;
            }
            fileInfo.targetID = 0u;
            fileInfo.songID = _songID;
            _songID = string.Empty;
            SetMaxProgressValue(1);
            return GetAnalyzeFile(fileInfo.targetID, fileInfo.songID, ref fileInfo);
        }
        public void PostAnalyzeRequest(string songId)
        {
            _songID = songId;
            Resume();
        }
    }
}
