/*
 * Keeps the local asset bundles in step with a version list on the server. Process downloads the
 * list, parses it into BundleVersions, then builds DownloadList from local MD5 hashes or from
 * values stored in EncryptedPlayerPrefs. In cache mode the bundle manager fetches and loads each
 * bundle. Otherwise the zipped bundles are downloaded one at a time, unzipped into the persistent
 * save folder and checked against their MD5. Every step writes strError, and a non-empty value
 * makes DownloadCompleted show a popup that quits the app; otherwise it sets Step to Completed and
 * marks the manager ready.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;

using ICSharpCode.SharpZipLib.Zip;

public class AssetBundlePatcher : MonoBehaviour {
	
	#region Members : Enums
	
	/// <summary>
	/// Reset sets Step to Ready, and DownloadCompleted moves it to DownloadCompleted and then to
	/// Completed.
	/// </summary>
	public enum eStep {
		Ready,
		DownloadingBundleVersion,
		DownloadingAssetBundles,
		DownloadCompleted,
		Completed
	}

	#endregion

	#region Members : Const

	/// <summary>
	/// When true, MakeDownloadList hashes a local file for every bundle instead of trusting the
	/// stored values.
	/// </summary>
	public static readonly bool isFullCheckMD5	= false;
    /// <summary>
    /// Used only in the editor, between the working directory and the platform folder name.
    /// </summary>
    private const string kAssetBundlesPath = "/AssetBundles/";

    #endregion


    #region Member : Class
    /// <summary>
    /// One entry of the version list. size is the unpacked byte count, summed into lNeedDiskSpace.
    /// compressedSize is the download size, used for the MB shown in the popup. md5 is checked
    /// after extraction, and compressedMd5 is compared for bundles that are always hashed.
    /// </summary>
    public class BundleInfo {
		public string			name;
		public uint				crc;
		public long				size;
		public long				compressedSize;
		public string			md5;
		public string			compressedMd5;
	}
	/// <summary>
	/// Keyed by bundle name and rebuilt from scratch on each parse.
	/// </summary>
	public Dictionary<string, BundleInfo> BundleVersions		= new Dictionary<string, BundleInfo>();
	/// <summary>
	/// Bundle names still to fetch, in the interleaved order that MakeDownloadList produces.
	/// </summary>
	public List<string>					  DownloadList			= new List<string>();

	#endregion

	#region CONST
	/// <summary>
	/// Joined to persistentDataPath by GetSaveFilePath; file names are then appended directly, so
	/// the trailing slash matters.
	/// </summary>
	public static readonly string FolderName_Bundle				= "/PFiles/";
	public static readonly string FileName_BundleVersion		= "BundleVersion.txt";
	/// <summary>
	/// File names are concatenated straight onto this, so it must end with a separator; in the
	/// editor Awake adds the trailing '/'.
	/// </summary>
	public static string BaseUrl								= string.Empty;
	/// <summary>
	/// Appended to a bundle name to form its download URL; the file fetched is a zip archive.
	/// </summary>
	public static readonly string compressEXT					= ".assets";

	/// <summary>
	/// Scratch archive in the save folder; holds one download at a time and is deleted after
	/// extraction.
	/// </summary>
	private static string tempZipFileName						= "temp.zip";
	/// <summary>
	/// Both the local file that is hashed for always-checked bundles and the BundleVersions key
	/// read after extracting the temp archive.
	/// </summary>
	private static string gd7ZipFileName						= "temp7.assets";
	#endregion

	#region Member : Variables
	/// <summary>
	/// Sum of compressedSize over DownloadList, reported in the confirmation popup and to the title
	/// controller.
	/// </summary>
	private long					lDownloadSize				= 0;
	private long					lDownloaded					= 0;
	private long					lNeedDiskSpace				= 0;
	private float					fTotalExtractTime			= 0;
	#endregion

	#region Variables
	/// <summary>
	/// Shared error slot for every step; an empty string means success, and the isError property
	/// below tests exactly that.
	/// </summary>
	private string					strError					= string.Empty;
	public bool						isError	{ get { return !string.IsNullOrEmpty(strError); } }
	
	private eStep					Step						= eStep.Ready;
	public eStep					step		{ get { return Step; } }
	
	/// <summary>
	/// One hasher is shared by GetMD5Hash and the background table-key thread.
	/// </summary>
	private MD5						md5							= new MD5CryptoServiceProvider();
	/// <summary>
	/// Reused for every unzip read, so each write copies at most 2048 bytes.
	/// </summary>
	private byte[]					unzipBuffer					= new byte[2048];
	
	private TitleController			titleController				= null;
	
	
	/// <summary>
	/// Picks the root for downloads. The editor uses the working directory as a file URL, and the
	/// web player uses the page folder plus StreamingAssets. Mobile, console and WebGL use the
	/// patch URL from VersionChecker, and other players use streaming assets as a file URL.
	/// </summary>
	public static string GetRelativePath() {
		if (Application.isEditor) {
			return Utility.Game.AppendString("file://", System.Environment.CurrentDirectory.Replace("\\", "/")); // Use the build directory instead
        }
		if (Application.isWebPlayer)
			return Utility.Game.AppendString(Path.GetDirectoryName(Application.absoluteURL).Replace("\\", "/"), "/StreamingAssets");
        else if (Application.isMobilePlatform || Application.isConsolePlatform || Application.platform == RuntimePlatform.WebGLPlayer)
            return Singleton<VersionChecker>.instance.patchURL;
        else if (Application.isConsolePlatform)
			return Application.streamingAssetsPath;
		else // For standalone player.
			return  Utility.Game.AppendString("file://", Application.streamingAssetsPath + "/");
    }
	/// <summary>
	/// Returns null for platforms not listed here.
	/// </summary>
	public static string GetPlatformFolderForAssetBundles(RuntimePlatform platform)
	{
		switch(platform)
		{
		case RuntimePlatform.Android:
			return "Android";
		case RuntimePlatform.IPhonePlayer:
			return "iOS";
		case RuntimePlatform.WindowsWebPlayer:
		case RuntimePlatform.OSXWebPlayer:
			return "WebPlayer";
		case RuntimePlatform.WindowsPlayer:
			return "Windows";
		case RuntimePlatform.OSXPlayer:
			return "OSX";
		case RuntimePlatform.WebGLPlayer:
			return "WebGL";
		default:
			return null;
		}
	}

	#endregion


	#region Public : Functions
	/// <summary>
	/// Expects a "BundleName:" line, then
	/// "VersionInfo:crc,size,compressedSize,md5[,compressedMd5]", then an optional
	/// "AdditionalInfo:" line listing scene names. For example, "VersionInfo:7,2048,1024,ab" gives
	/// crc 7, size 2048, compressedSize 1024, md5 "ab" and an empty compressedMd5. Both the target
	/// dictionary and the scene map are cleared first.
	/// </summary>
	public static void ParseBundleVersionList(string str, ref Dictionary<string, BundleInfo> InBundleVersions) {
		InBundleVersions.Clear();
		CustomAssetBundleManager.IncludedScenesInBundle.Clear();
		StringReader reader = new StringReader(str);
		string line;
		string pending = null;
		// pending replays a line that was read while looking for AdditionalInfo but turned out to
		// be something else, such as the next BundleName, so it is not skipped.
		while ((line = (pending != null ? pending : reader.ReadLine())) != null) {
			pending = null;
            if (line.StartsWith("BundleName:")) {
				string name = line.Substring("BundleName:".Length);
				string infoLine = reader.ReadLine();
				string infoStr = string.Empty;
				if (infoLine != null && infoLine.StartsWith("VersionInfo:")) {
					infoStr = infoLine.Substring("VersionInfo:".Length);
				}
				// If VersionInfo is missing, infoStr is empty, Split yields one empty element and
				// uint.Parse throws FormatException.
				string[] infoArray = infoStr.Split(',');
				BundleInfo info = new BundleInfo();
				info.name = name;
				info.crc = uint.Parse(infoArray[0]);
				info.size = long.Parse(infoArray[1]);
				info.compressedSize = long.Parse(infoArray[2]);
				info.md5 = infoArray[3];
				if (infoArray.Length > 4)
					info.compressedMd5 = infoArray[4];
				else
					info.compressedMd5 = string.Empty;
				// Dictionary.Add throws on a duplicate bundle name.
				InBundleVersions.Add(info.name, info);

				// Possibly have a line AdditionalInfo
				infoLine = reader.ReadLine();
				if (infoLine != null && infoLine.StartsWith("AdditionalInfo:")) {
					infoStr = infoLine.Substring("AdditionalInfo:".Length);
					if (!string.IsNullOrEmpty(infoStr)) {
						infoArray = infoStr.Split(',');
						for (int j=0; j<infoArray.Length; j++) {
							// Maps each scene listed for this bundle to the bundle's name.
							CustomAssetBundleManager.IncludedScenesInBundle.Add(infoArray[j], info.name);
						}
					}
				}
				else {
					pending = infoLine;
				}
			}
		}
	}

	public void StartProcess() {
		StartCoroutine(Process());
	}
	#endregion

	#region Private : Functions

	void Awake() {
		Reset();

		string platformName = GetPlatformFolderForAssetBundles(Application.platform);
		string relativePath = GetRelativePath();
		if (Application.isEditor) {
			relativePath = Utility.Game.AppendString(relativePath, kAssetBundlesPath);
			BaseUrl = Utility.Game.AppendString(relativePath, platformName);
			BaseUrl = Utility.Game.AppendString(BaseUrl, "/");
        }
		else {
			BaseUrl = relativePath;
		}
	}
	/// <summary>
	/// The manager stays not-ready until DownloadCompleted sets isReady at the end.
	/// </summary>
	void Reset() {
		strError	= string.Empty;
		Step		= eStep.Ready;
		Singleton<CustomAssetBundleManager>.instance.isReady	= false;
	}

	void Start() {
		StartProcess();
	}


	public void SetTitleController(TitleController title) {
		titleController = title;
	}
	public static string GetSaveFilePath() {
		return Utility.Game.AppendString(Application.persistentDataPath, FolderName_Bundle);
	}
	/// <summary>
	/// The order matters: parse the version list, then initialize the manager with BaseUrl in cache
	/// mode, then build the download list and wait for Caching.ready. In file mode with pending
	/// bundles, this coroutine ends at the popup and the download resumes in Callback_MessageBox.
	/// </summary>
	IEnumerator Process() {
		yield return StartCoroutine(DownloadBundleVersion());
		if (isError) {
			// Throwing ends the coroutine, so none of the later steps run.
			throw new Exception("DownloadBundleVersion : " + strError + " url : " + Utility.Game.AppendString(BaseUrl, FileName_BundleVersion));
		}
		if (CustomAssetBundleManager.isUseUnityCache) {
			string platformFolderForAssetBundles = GetPlatformFolderForAssetBundles(Application.platform);
			yield return StartCoroutine(Singleton<CustomAssetBundleManager>.instance.Initialize(BaseUrl, platformFolderForAssetBundles));
		}

		yield return StartCoroutine(MakeDownloadList());
		while (!Caching.ready) {
			yield return null;
		}

		if (CustomAssetBundleManager.isUseUnityCache) {
			yield return StartCoroutine(CacheOrDownloadAssetBundles());
		}
		else if (DownloadList.Count > 0) {
			// Bytes to megabytes: 3145728 bytes become 3.0.
			double mb = lDownloadSize;
			mb /= 1024;
			mb /= 1024;
			string strDesc = Utility.Game.AppendForamtString(Localization.Get(LocKeys.Title_WillDownloadFiles), (object)mb);
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, Callback_MessageBox, Localization.Get(LocKeys.LOC_Notice), strDesc, Localization.Get(LocKeys.LOC_Confirm), null, false);
		}
		else {
			yield return StartCoroutine(DownloadCompleted());
		}
	}

	/// <summary>
	/// Quits whatever the button result is.
	/// </summary>
	void Callback_DownloadError(bool bResult) {
        Application.Quit();
    }


    /// <summary>
    /// Central exit for both download paths. On error it only shows the quit popup. In file mode it
    /// extracts any leftover temp archive and initializes the manager from the save folder; in
    /// cache mode it loads the encrypted Gd_7 bundle.
    /// </summary>
    IEnumerator DownloadCompleted() {
		yield return null;
		
		// 2016/07/20
		if (isError) {
			string strMSG = string.Format(Localization.Get("Title_DisconnectDownloading"), strError);
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, Callback_DownloadError, Localization.Get(LocKeys.LOC_Notice), strMSG, Localization.Get(LocKeys.LOC_Confirm), null, false);
			yield break;
		}

		if (!CustomAssetBundleManager.isUseUnityCache)
			yield return StartCoroutine(ExtractAssetBundle_FromTempFile());
		
		Step = eStep.DownloadCompleted;
		
		if (!CustomAssetBundleManager.isUseUnityCache) {
            string platformFolderForAssetBundles = GetPlatformFolderForAssetBundles(Application.platform);
            string path = GetSaveFilePath();
            yield return StartCoroutine(Singleton<CustomAssetBundleManager>.instance.Initialize(path, platformFolderForAssetBundles));
        }
		else {
			yield return StartCoroutine(Singleton<CustomAssetBundleManager>.instance.LoadEncryptedAssetBundle(AssetBundleNames.Gd_7));
		}

		yield return null;
		Step = eStep.Completed;

		if (DownloadList.Count > 0) {
			// Passing -1 leaves the bar as it is and only updates the text.
			SetProgressInfo(-1, string.Format(Localization.Get("Title_DownloadCompleted"), DownloadList.Count, DownloadList.Count));
        }
        Singleton<CustomAssetBundleManager>.instance.isReady = true;
    }
	
	/// <summary>
	/// bResult is ignored, so every close of the popup starts the download.
	/// </summary>
	void Callback_MessageBox(bool bResult) {
		if (CustomAssetBundleManager.isUseUnityCache)
			StartCoroutine(CacheOrDownloadAssetBundles());
		else
			StartCoroutine(DownloadAssetBundles());
		
		if (titleController != null) {
			titleController.StartAssetBundleDownload(lDownloadSize);
		}
	}

	/// <summary>
	/// A negative f skips the bar, and null or empty text skips the label.
	/// </summary>
	void SetProgressInfo(float f, string text) {
		if (titleController == null)
			return;
		
		if (f >= 0) {
			titleController.SetProcessBar(f);
		}
		if (!string.IsNullOrEmpty(text)) {
			titleController.SetProcessText(text);
		}
	}

	#endregion


	#region New

	/// <summary>
	/// Each bundle takes an equal share of the bar. With 4 bundles, 2 done and the current one at
	/// 50%, progress is 0.25*0.5 + 2*0.25 = 0.625. The first pass downloads, skipping bundles for
	/// which DownloadAssetBundle returns true, and stores each crc. The second pass loads every
	/// bundle. Any error jumps to DownloadCompleted.
	/// </summary>
	IEnumerator CacheOrDownloadAssetBundles() {
		strError = string.Empty;
		float fMaxAmount = BundleVersions.Count;
		float fOne = 1.0f / fMaxAmount;
		float fTotalProgress = 0;
		float fDownloadCount = 0;

		foreach (KeyValuePair<string, BundleInfo> kvp in BundleVersions) {
			string downloading_bundle = kvp.Key;
			if (Singleton<CustomAssetBundleManager>.instance.DownloadAssetBundle(downloading_bundle, kvp.Value.crc)) {
				++fDownloadCount;
				continue;
			}
			strError = string.Empty;
			// GetLoadedAssetBundle reports failure through strError, which ends the wait and is
			// caught by isError below.
			while (Singleton<CustomAssetBundleManager>.instance.GetLoadedAssetBundle(downloading_bundle, out strError) == null && 
				string.IsNullOrEmpty(strError)) {
				if (Singleton<CustomAssetBundleManager>.instance.downloadingWWWs.ContainsKey(downloading_bundle)) {
					float fTemp = Singleton<CustomAssetBundleManager>.instance.downloadingWWWs[downloading_bundle].progress;
					fTotalProgress = fOne * fTemp + fDownloadCount * fOne;
					SetProgressInfo(fTotalProgress, null);
				}
				yield return null;
			}
			if (isError) {
				yield return StartCoroutine(DownloadCompleted());
				yield break;
			}

			EncryptedPlayerPrefs.SetString(kvp.Key, kvp.Value.crc.ToString());
			++fDownloadCount;
			SetProgressInfo(fDownloadCount * fOne, null);
		}
		
		foreach (KeyValuePair<string, BundleInfo> kvp in BundleVersions) {
			string downloading_bundle = kvp.Key;
			Singleton<CustomAssetBundleManager>.instance.LoadAssetBundle(downloading_bundle, false);
			strError = string.Empty;
			while (Singleton<CustomAssetBundleManager>.instance.GetLoadedAssetBundle(downloading_bundle, out strError) == null &&
				string.IsNullOrEmpty(strError)) {
				yield return null;
			}
			if (isError) {
				yield return StartCoroutine(DownloadCompleted());
				yield break;
			}
		}

		yield return StartCoroutine(DownloadCompleted());
	}

	/// <summary>
	/// Removes leftover files with fixed names from the save folder before a fresh download.
	/// </summary>
	void TryDeleteOldFiles() {
		string[] array = new string[] { "scenes" };
		string path = GetSaveFilePath();

		for (int i=0; i<array.Length; i++) {
			string fullPath = Utility.Game.AppendString(path, array[i]);
			if (File.Exists(fullPath))
				File.Delete(fullPath);
		}
	}

	/// <summary>
	/// For each name in DownloadList, fetches &lt;BaseUrl&gt;&lt;name&gt;.assets, saves it as
	/// temp.zip, extracts it and deletes it. The first error stops the loop, and DownloadCompleted
	/// runs afterwards in every case to report it.
	/// </summary>
	IEnumerator DownloadAssetBundles() {
		yield return new WaitForSeconds(0.5f);

		float fStartTime = Time.realtimeSinceStartup;

		int total = DownloadList.Count;
		float fMaxAmount = total;
		float fOne = 1.0f / fMaxAmount;
		float fTotalProgress = 0;
		
        TryDeleteOldFiles();

		string path = GetSaveFilePath();
		string tempPath = path + tempZipFileName;
		if (File.Exists(tempPath))
			File.Delete(tempPath);

		for (int i=0; i<DownloadList.Count; ++i) {
			BundleInfo bInfo = BundleVersions[DownloadList[i]];
			string url = Utility.Game.AppendString(BaseUrl, bInfo.name);
            url = Utility.Game.AppendString(url, compressEXT);
            SetProgressInfo(-1, string.Format(Localization.Get("Title_Downloading"), i+1, DownloadList.Count));
			using (WWW www = new WWW(url)) {
				while (!www.isDone && string.IsNullOrEmpty(www.error)) {
					lDownloaded += (long)(bInfo.compressedSize * www.progress);
					
					fTotalProgress = fOne * www.progress + i * fOne;
					SetProgressInfo(fTotalProgress, null);
					
					yield return null;
				}
				// Waits until the request finishes even when the loop above exited on an error.
				yield return www;
				
				SetProgressInfo((i + 1) * fOne, null);
				
				strError = www.error;
				
				// 2016/07/20
				if (!isError) {
					// The save helper returns an exception message or an empty string, so this
					// keeps strError meaningful.
					strError = SaveTempDownloadFile(www.bytes);
				}
			}
			if (isError) break;
			
			// Extraction needs the archive on disk; a missing file is turned into an error rather
			// than a later exception.
			if (!File.Exists(tempPath)) {
				strError = Utility.Game.AppendString("The file dose not exist. - ", tempPath);
				break;
			}
			
			yield return StartCoroutine(ExtractAssetBundle_FromTempDownloadFile(tempPath, bInfo, i));
			File.Delete(tempPath);
			
			if (isError) break;
		}
		
		// Clears any archive left behind after an early break.
		if (File.Exists(tempPath))
			File.Delete(tempPath);
		
		System.GC.Collect();
        yield return null;
		
		yield return StartCoroutine(DownloadCompleted());
	}

	/// <summary>
	/// Runs from DownloadCompleted in file mode and returns quietly when no temp archive exists.
	/// Every entry is written into the save folder, yielding after each 2048-byte chunk. The last
	/// entry written is then hashed against the md5 under the temp7.assets key, and the indexer
	/// throws if that key is absent.
	/// </summary>
	IEnumerator ExtractAssetBundle_FromTempFile() {
		float fStartTime = Time.realtimeSinceStartup;

		string path = GetSaveFilePath();
		string tempCompressZipFile	= Utility.Game.AppendString(path, tempZipFileName);
		if (!File.Exists(tempCompressZipFile))
			yield break;
		string outputFile			= string.Empty;

		using (FileStream fsSource = new FileStream(tempCompressZipFile, FileMode.Open, FileAccess.Read)) {
			using (ZipInputStream zipSource = new ZipInputStream(fsSource)) {
				ZipEntry entry;
				int size = 0;
				while ((entry = zipSource.GetNextEntry()) != null) {
					outputFile = Utility.Game.AppendString(path, entry.Name);
					// Rejects entries such as "../x" whose resolved path leaves the save folder.
					if (!IsInsideFolder(path, outputFile)) {
						strError = Utility.Game.AppendString("Invalid entry name. - ", entry.Name);
						yield break;
					}
					using (FileStream fs = new FileStream(outputFile, FileMode.Create, FileAccess.Write)) {
						while ((size = zipSource.Read(unzipBuffer, 0, unzipBuffer.Length)) > 0) {
							fs.Write(unzipBuffer, 0, size);
							
							yield return null;
						}
					}
				}
			}
		}

		// With no entries, outputFile stays empty, the hash is empty and the comparison fails.
		string md5Value = GetMD5Hash(outputFile);
		if (string.Equals(md5Value, BundleVersions[gd7ZipFileName].md5))
			EncryptedPlayerPrefs.SetString(gd7ZipFileName, BundleVersions[gd7ZipFileName].md5);
		else
			strError = "Different : (Local) " + md5Value + " - (Server) " + BundleVersions[gd7ZipFileName].md5;
	}

	/// <summary>
	/// Same extraction as above, but yields only every 132 chunks, about 270 KB with the 2048-byte
	/// buffer. On a match the md5 is stored under the bundle name.
	/// </summary>
	IEnumerator ExtractAssetBundle_FromTempDownloadFile(string tempFilePath, BundleInfo bInfo, int index) {
		float fStartTime = Time.realtimeSinceStartup;
		int iCount = 0;
		string path = GetSaveFilePath();
		string outputFile = string.Empty;
		
		using (FileStream fsSource = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read)) {
			using (ZipInputStream zipSource = new ZipInputStream(fsSource)) {
				ZipEntry entry;
				int size = 0;
				while ((entry = zipSource.GetNextEntry()) != null) {
					outputFile = Utility.Game.AppendString(path, entry.Name);
					if (!IsInsideFolder(path, outputFile)) {
						strError = Utility.Game.AppendString("Invalid entry name. - ", entry.Name);
						yield break;
					}
					using (FileStream fs = new FileStream(outputFile, FileMode.Create, FileAccess.Write)) {
						while ((size = zipSource.Read(unzipBuffer, 0, unzipBuffer.Length)) > 0) {
							fs.Write(unzipBuffer, 0, size);

							++iCount;
							if (0 == iCount % 132) {
								yield return null;
							}
						}
					}
				}
			}
		}
		string md5Value = GetMD5Hash(outputFile);
		if (string.Equals(md5Value, bInfo.md5))
			EncryptedPlayerPrefs.SetString(bInfo.name, bInfo.md5);
		else
			strError = "Different : (Local) " + md5Value + " - (Server) " + bInfo.md5;
	}


	/// <summary>
	/// Reads temp.zip into memory when no bytes are given, then copies the first entry into a file
	/// named after the bundle and verifies its MD5.
	/// </summary>
	IEnumerator ExtractAssetBundle(BundleInfo bInfo, byte[] bytes) {
		float fStartTime = Time.realtimeSinceStartup;
		
		string path = GetSaveFilePath();
		string zipFilePathName = path + tempZipFileName;
		using (FileStream fsSource = new FileStream(zipFilePathName, FileMode.Open, FileAccess.Read)) {
			using (MemoryStream memoryStream = new MemoryStream()) {
				if (bytes == null) {
					bytes = new byte[fsSource.Length];
					fsSource.Read(bytes, 0, bytes.Length);
					fsSource.Position = 0;
				}
				memoryStream.Write(bytes, 0, bytes.Length);
				
				using (ZipInputStream zipSource = new ZipInputStream(memoryStream)) {
					ZipEntry entry = zipSource.GetNextEntry();
					path = GetSaveFilePath() + bInfo.name;
					
					using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write)) {
						int iCount = 0;
						while (fsSource.Position < fsSource.Length) {
							byte[] result = new byte[1024];
							int length = zipSource.Read(result, 0, 1024);
							
							fs.Write(result, 0, length);
							
							++iCount;
							if (0 == iCount % 132) {
								yield return null;  
							}
						}
					}
				}
			}
		}
		string md5Value = GetMD5Hash(path);
		if (string.Equals(md5Value, bInfo.md5))
			EncryptedPlayerPrefs.SetString(bInfo.name, bInfo.md5);
		else
			strError = "Different : (Local) " + md5Value + " - (Server) " + bInfo.md5;
	}
	/// <summary>
	/// Adds a trailing separator so that "/data/PFiles2/x" does not pass as inside "/data/PFiles".
	/// Requiring a longer path rejects the folder itself.
	/// </summary>
	private static bool IsInsideFolder(string folder, string filePath) {
		string root = Path.GetFullPath(folder);
		if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			root += Path.DirectorySeparatorChar;
		string full = Path.GetFullPath(filePath);
		return full.Length > root.Length && full.StartsWith(root, StringComparison.Ordinal);
	}

	/// <summary>
	/// Creates the save folder on first use.
	/// </summary>
	string SaveTempDownloadFile(byte[] bytes) {
		try {
			string path = GetSaveFilePath();
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);

			path = Utility.Game.AppendString(path, tempZipFileName);
			File.WriteAllBytes(path, bytes);
		}
		catch (Exception e) {
			return e.Message;
		}
		return string.Empty;
	}

	/// <summary>
	/// Synchronous variant. It disposes the request right after writing its bytes so the buffer can
	/// be freed before unzipping. It records md5 without hashing the output and adds the elapsed
	/// time to fTotalExtractTime.
	/// </summary>
	string ExtractAssetBundle(BundleInfo bInfo, WWW www) {
		float fStartTime = Time.realtimeSinceStartup;
		
		try {
			string path = GetSaveFilePath();
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
				
			string zipFilePathName = Utility.Game.AppendString(path, tempZipFileName);
			File.WriteAllBytes(zipFilePathName, www.bytes);
			www.Dispose();
			www = null;
				
			path = path + bInfo.name;
			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write)) {
				using (FileStream fsSource = File.OpenRead(zipFilePathName)) {
					using (ZipInputStream zipSource = new ZipInputStream(fsSource)) {
						ZipEntry entry = zipSource.GetNextEntry();
						
						int size = 0;
						while ((size = zipSource.Read(unzipBuffer, 0, unzipBuffer.Length)) > 0) {
							fs.Write(unzipBuffer, 0, size);
						}
					}
				}
			}
		}
		catch (Exception e) {
			return e.Message;
		}
		EncryptedPlayerPrefs.SetString(bInfo.name, bInfo.md5);
		fTotalExtractTime += Time.realtimeSinceStartup - fStartTime;
		return string.Empty;
	}
	
	/// <summary>
	/// Writes the raw bytes under the bundle name with no unzip or hash; returns an error message
	/// or an empty string.
	/// </summary>
	string SaveAssetBundle(BundleInfo bInfo, byte[] bytes) {
		try {
			string path = GetSaveFilePath();
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			
			path = Utility.Game.AppendString(path, bInfo.name);
			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write)) {
				fs.Write(bytes, 0, bytes.Length);
			}
		}
		catch (Exception e) {
			return e.Message;
		}
		return string.Empty;
	}
	
	#endregion

	#region Check GD_7(TableKey) asset MD5

	/// <summary>
	/// Set by MakeDownloadList or the table thread; empty until one of them has hashed the file.
	/// </summary>
	public static string tableMD5							{ get { return TableMD5Key; } }
	private static string TableMD5Key						= string.Empty;
	
	/// <summary>
	/// The flags let a caller poll for completion; the thread shares the md5 hasher and
	/// Utility.Game.sharedSB with GetMD5Hash.
	/// </summary>
	private void StartThread_CheckTableKey(string path) {
		TablePath = path;
		bEndThread_TableKey = false;
		Thread thread = new Thread(Thread_CheckTableKey);
		thread.Start();
	}
	private bool bEndThread_TableKey						= false;
	private bool bWaitThread_TableKey						= true;
	private string TablePath								= string.Empty;
	void Thread_CheckTableKey() {
		string path = TablePath;
		string value = string.Empty;
		try {
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			using (BufferedStream bs = new BufferedStream(fs, 4096)) {
				byte[] hash = md5.ComputeHash(bs);
				Utility.Game.sharedSB.Length = 0;
				for (int i=0; i<hash.Length; ++i) {
					Utility.Game.sharedSB.Append(hash[i].ToString("x2"));
				}
				value = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
			}
		}
		catch (Exception) {
			value = string.Empty;
		}
		// Any exception leaves the key empty before both flags flip.
		TableMD5Key = value;
		
		bWaitThread_TableKey = false;
		bEndThread_TableKey = true;
	}
	
	/// <summary>
	/// Returns 32 lowercase hex digits. A missing or unreadable file gives an empty string, which
	/// never equals a listed hash, so such a bundle counts as changed.
	/// </summary>
	private string GetMD5Hash(string path) {
		string value = string.Empty;
		try {
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			using (BufferedStream bs = new BufferedStream(fs, 4096)) {
				byte[] hash = md5.ComputeHash(bs);
				Utility.Game.sharedSB.Length = 0;
				for (int i=0; i<hash.Length; ++i) {
					Utility.Game.sharedSB.Append(hash[i].ToString("x2"));
				}
				value = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
			}
		}
		catch (Exception) {
			value = string.Empty;
		}
		return value;
	}
	
	bool IsAlwaysCheckMD5(string bundleName) {
		if (string.Equals(bundleName, AssetBundleNames.Gd_7))
			return true;
		return false;
	}

	#endregion


// 번들리스트를 다운로드 받아서
// 다운로드해야하는 번들의 리스트와 크기를 계산.
	IEnumerator MakeDownloadList() {
		yield return null;

		DownloadList.Clear();
		lDownloadSize		= 0;
		lDownloaded			= 0;
		lNeedDiskSpace		= 0;
		TableMD5Key			= string.Empty;

		float fStartTime = Time.realtimeSinceStartup;

		foreach (var item in BundleVersions) {
			bool bAdd = false;
			string path = GetSaveFilePath();
			// On this branch the path always points at temp7.assets, whichever bundle is being
			// checked, and it is compared with compressedMd5.
			if (isFullCheckMD5 || IsAlwaysCheckMD5(item.Value.name)) {
				path = Utility.Game.AppendString(path, gd7ZipFileName);
				string value = GetMD5Hash(path);
				TableMD5Key = value;

				bAdd = !string.Equals(value, item.Value.compressedMd5);
			}
			else {
				path = Utility.Game.AppendString(path, item.Value.name);
				if (File.Exists(path)) {
					// An existing file is trusted when the value stored after its last extraction
					// matches the listed md5.
					bAdd = !string.Equals(EncryptedPlayerPrefs.GetString(item.Value.name), item.Value.md5);
				}
				else {
					bAdd = true;
				}
			}
			// 다운로드받아야하는 번들을 리스트에 추가
			if (bAdd) {
				DownloadList.Add(item.Value.name);
				lDownloadSize += item.Value.compressedSize;
				lNeedDiskSpace += item.Value.size;
			}

			yield return null;
		}

		// 다운로드 리스트의(byte) 가장 큰값(A)과 가장 작은값(B)을 리스트에 번갈아 넣음. A, B, C, D... Z
		if (DownloadList.Count > 4) {
			DownloadList.Sort(CompareFunc_DownSize);
			int iCenter = Mathf.CeilToInt(DownloadList.Count / 2.0f);
			List<string> newUP = new List<string>();
			List<string> newDown = new List<string>();
			for (int i = 0; i < iCenter; ++i) {
				newUP.Add(DownloadList[i]);
			}
			for (int i = DownloadList.Count - 1; i >= iCenter; --i) {
				newDown.Add(DownloadList[i]);
			}

			DownloadList.Clear();

			for (int i = 0; ; ++i) {
				if (i >= newUP.Count && i >= newDown.Count)
					break;

				if (i < newUP.Count)
					DownloadList.Add(newUP[i]);

				if (i < newDown.Count)
					DownloadList.Add(newDown[i]);
			}
		}

		yield return null;
	}

	/// <summary>
	/// Puts larger compressed sizes first.
	/// </summary>
	int CompareFunc_DownSize(string a, string b) {
		if (BundleVersions[a].compressedSize > BundleVersions[b].compressedSize)
			return -1;
		return 1;
	}

	IEnumerator DownloadBundleVersion() {
		string url = BaseUrl + FileName_BundleVersion;

		using (WWW www = new WWW(url)) {
			yield return www;

			strError = www.error;
			if (!isError) {
				ParseBundleVersionList(www.text, ref BundleVersions);
			}
		}
	}
}
