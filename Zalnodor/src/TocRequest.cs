/*
 * Reads a database update request XML file and turns it into the database kind, the serial number,
 * a list of input files, the requested TOC strings and an optional TOC output filter. Input file
 * paths are resolved against the directory of the request file, and that directory is kept.
 * Deletion uses it to refuse any flagged file whose path resolves outside it. Deletion first makes
 * one silent attempt on each file, then offers abort, retry or ignore for each file that failed.
 * Reading masters loads each existing dap3 input and requires its serial to match the request.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using Zalnodor.Utility;
using Zalnodor.Music.Database.DAP.WWN;
using Zalnodor.Properties;

namespace Zalnodor {
	public class TocRequest {
		public readonly string DatabaseKind;
		public readonly string SerialNumber;
		public readonly IList<InputFileData> InputFile = new List<InputFileData>();
		public readonly SetList<string> RequestToc = new SetList<string>(); 
		/// <summary>
		/// True whenever a TOCOutputFilter element exists, even with no TOC children, so an empty
		/// OutputFilter can still mean a filter is present.
		/// </summary>
		public readonly bool IsAvailableOutputFilter;
		public readonly SetList<string> OutputFilter = new SetList<string>();
		private readonly string requestDirectory;

		public TocRequest(string fileUpdateRequest) {
			XmlDocument document = new XmlDocument();
			document.Load(fileUpdateRequest);

			this.DatabaseKind = XmlUtility.GetNodeValueIndirect(document, @"/DbUpdateRequest/DatabaseInfo/DatabaseKind");
			this.SerialNumber = XmlUtility.GetNodeValueIndirect(document, @"/DbUpdateRequest/DatabaseInfo/Serial");

			{
				String currentPath = Path.GetDirectoryName(fileUpdateRequest);
				this.requestDirectory = currentPath;
				XmlNodeList nodes = document.SelectNodes(@"/DbUpdateRequest/DatabaseInfo/InputFile");

				foreach (XmlNode node in nodes) {
					String file_path = XmlUtility.GetNodeValue(node);
					if(string.IsNullOrEmpty(file_path) == false) {
						// Request paths use '/'. With the request at C:\req, "sub/a.db" becomes
						// C:\req\sub\a.db, but Path.Combine returns a rooted path unchanged.
						file_path = file_path.Replace('/', Path.DirectorySeparatorChar);

						file_path = Path.Combine(currentPath, file_path);

						var i = new InputFileData(XmlUtility.GetNodeValueIndirect(node, @"@type"),
							XmlUtility.GetNodeValueIndirect(node, @"@delete") == "yes", file_path);
						InputFile.Add(i);
					}
				}
			}

			{
				XmlNodeList nodes = document.SelectNodes(@"/DbUpdateRequest/TOCRequest/TOC");

				foreach (XmlNode node in nodes) {
					String strToc = XmlUtility.GetNodeValue(node);
					// Empty texts and repeats are dropped, so each TOC appears once in request
					// order.
					if(strToc != String.Empty) {
						if(RequestToc.Contains(strToc) == false) {
							RequestToc.Add(strToc);
						}
					}
				}
			}
			{
				XmlNode tocOutputFilterNode = document.SelectSingleNode(@"/DbUpdateRequest/TOCOutputFilter");
				if(tocOutputFilterNode != null) {
					this.IsAvailableOutputFilter = true;

					XmlNodeList tocNodes = tocOutputFilterNode.SelectNodes(@"TOC");
					foreach (XmlNode tocNoe in tocNodes) {
						String strFilter = XmlUtility.GetNodeValue(tocNoe);
						if(strFilter != String.Empty) {
							if(OutputFilter.Contains(strFilter) == false) {
								OutputFilter.Add(strFilter);
							}
						}
					}
				}
			}
		}

		private class ErrorStopException : ApplicationException {
			public ErrorStopException(Exception e) : base("ErrorStop", e) {
			}
		}

		public class InputFileData {
			public readonly string FileType;
			public readonly string FilePath;
			public readonly bool IsDelete;

			public InputFileData(string fileType, bool isDelete, string filePath) {
				this.FileType = fileType;
				this.IsDelete = isDelete;
				this.FilePath = filePath;
			}
		}

		#region file manipulate
		public IList<string> DeleteInputFiles(Form owner) {
			SetList<string> remainFiles = new SetList<string>();

			// Files outside the request folder, and files that no longer exist, are skipped
			// without being reported.
			foreach (InputFileData i in LoopContext.Filter<InputFileData>(this.InputFile, f => f.IsDelete)) {
				if (IsInsideRequestFolder(i.FilePath) == false)
					continue;

				try {
					FileInfo file = new FileInfo(i.FilePath);
					if(file.Exists == false)
						continue;

					file.Delete();
				}
				catch (Exception) {
					remainFiles.Add(i.FilePath);
				}
			}

			// Choosing Abort throws ErrorStopException, which ends the loop here. Files not yet
			// retried stay in the returned list.
			try {
				// Iterates a copy because the retry body removes entries from remainFiles.
				foreach (string path in new System.Collections.Generic.List<string>(remainFiles)) {
					this.AutoRetry(() => {
						FileInfo file = new FileInfo(path);
						if(file.Exists)
							file.Delete();

						// A path is removed only after its delete succeeds, so skipped or aborted
						// files remain in the result.
						remainFiles.Remove(path);
					}, exception => problemCallback(owner, path, exception));
				}
			}
			catch (ErrorStopException) {
			}
			catch (Exception e) {
				ExceptionLog.Write(e, "TocRequest.DeleteInputFile");
			}

			return remainFiles;
		}

		private bool IsInsideRequestFolder(string filePath) {
			try {
				// An empty directory falls back to the current directory.
				string baseDir = Path.GetFullPath(string.IsNullOrEmpty(this.requestDirectory) ? "." : this.requestDirectory);
				// The trailing separator stops C:\req from matching C:\req2\a.db as a prefix.
				if (baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
					baseDir += Path.DirectorySeparatorChar;
				string fullPath = Path.GetFullPath(filePath);
				return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception) {
				// Any path that cannot be resolved counts as outside, so it is never deleted.
				return false;
			}
		}

		private static Music.Types.FileSyncAnswer problemCallback(Form owner, string file, Exception exception) {
			System.IO.StringWriter sw = new System.IO.StringWriter();
			sw.WriteLine(exception.Message);
			sw.WriteLine(file);
			sw.Flush();
			sw.Close();
			string label = sw.ToString();

			// Retry is the default button. Any result other than the three buttons is treated as
			// Stop.
			switch (MessageBox.Show(owner, label, Application.ProductName, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2)) {
				case DialogResult.Abort:
					return Zalnodor.Music.Types.FileSyncAnswer.Stop;
				case DialogResult.Retry:
					return Zalnodor.Music.Types.FileSyncAnswer.Do;
				case DialogResult.Ignore:
					return Zalnodor.Music.Types.FileSyncAnswer.Skip;
				default:
					return Zalnodor.Music.Types.FileSyncAnswer.Stop;
			}
		}

		/// <summary>
		/// Runs fTry until it succeeds and returns true. Skip returns false. Stop throws
		/// ErrorStopException wrapping the last error. Do, or any other answer, loops again.
		/// </summary>
		private bool AutoRetry(SubDelegate fTry, FunctionDelegate<Music.Types.FileSyncAnswer, Exception> exceptionCallback) {
			while (true) {
				try {
					fTry();
					return true;
				}
				catch (Exception e) {
					switch (exceptionCallback(e)) {
						case Zalnodor.Music.Types.FileSyncAnswer.Do:
							break;
						case Zalnodor.Music.Types.FileSyncAnswer.Skip:
							return false;
						case Zalnodor.Music.Types.FileSyncAnswer.Stop:
							throw new ErrorStopException(e);
						default:
							break;
					}
				}
			}
		}
		#endregion

		#region read dap masters
		public IList<Zalnodor.Music.Database.DAP.WWN.Dap3TocMaster> ReadDap3Masters() {
			List<Zalnodor.Music.Database.DAP.WWN.Dap3TocMaster> tocs = new List<Zalnodor.Music.Database.DAP.WWN.Dap3TocMaster>();

			foreach (InputFileData i in this.InputFile) {
				// Only dap3 inputs are read. Missing files are skipped silently.
				if(i.FileType != "dap3")
					continue;
				if (File.Exists(i.FilePath) == false)
					continue;

				Zalnodor.Music.Database.DAP.WWN.Dap3TocMaster t = Zalnodor.Music.Database.DAP.WWN.Dap3TocMaster.Read(i.FilePath);
				// The serial is stored as an index into the master's string table.
				string serial = t.StringTable[t.Serial];

				if (serial != this.SerialNumber) {
					// One mismatched file aborts the whole read, and no masters are returned.
					throw new ApplicationException(string.Format(Resources.String_MsgBox_NotSupportedFile, i.FilePath));
				}
				tocs.Add(t);
			}

			return tocs;
		}

		#endregion
	}
}
