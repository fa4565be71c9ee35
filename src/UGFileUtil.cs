/*
 * Resolves the game's file locations and wraps common file-system work. A lazily created singleton
 * holds the normalized Application.persistentDataPath and an optional user folder, and
 * writablePath builds every writable location from those two; the static Texture, Video and
 * AssetBundle path helpers go through it. AssetBundlePath prefers a downloaded bundle in the
 * writable folder over the copy in StreamingAssets. The static helpers list folders and files as
 * relative paths, hash with MD5, trim strings by display width, and copy, move, delete, read and
 * write files, several of them reporting failure through a return value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using UnityEngine;

public class UGFileUtil
{
    public static string NAME_ASSETBUNDLE = "assetbundles";
    public static string NAME_TEXTURE = "Texture";
    public static string NAME_VIDEO = "video";

    private static UGFileUtil _instance;

    /// <summary>
    /// The base writable folder, which has forward slashes and a trailing slash after init.
    /// </summary>
    private string m_writablePath = string.Empty;
    /// <summary>
    /// Empty when there is no user; otherwise a subfolder that writablePath places after
    /// m_writablePath.
    /// </summary>
    private string m_localUserName = string.Empty;

    public static UGFileUtil instance
    {
        get
        {
            if (_instance == null)
            {
                // _instance is set before init because init reaches VideoPath, TexturePath and
                // AssetBundlePath, which read instance; setting it afterwards would construct
                // another object recursively.
                _instance = new UGFileUtil();
                _instance.init();
            }
            return _instance;

        }
    }
    protected virtual void init()
    {
        m_writablePath = Application.persistentDataPath;
        // For example, "C:\Data" becomes "C:/Data/".
        m_writablePath = m_writablePath.Replace("\\", "/");
        if (!m_writablePath.EndsWith("/"))
        {
            m_writablePath = m_writablePath + "/";
        }

        // No user name is set yet, so these folders are created under the base folder only.
        createdir(m_writablePath);
        createdir(VideoPath(string.Empty));
        createdir(TexturePath(string.Empty));
        createdir(AssetBundlePath(string.Empty));

        Debug.Log("local path:" + m_writablePath);
    }

    public void setLocalUserPath(string name)
    {
        // The old name is cleared first so writablePath(name) resolves against the base: base
        // "/data/" and name "u1" create "/data/u1". An empty name creates nothing and sends later
        // paths back to the base.
        if (name.Length > 0)
        {
            m_localUserName = string.Empty;
            createdir(writablePath(name));
        }
        Debug.Log("setLocalUserPath" + name);
        m_localUserName = name;
    }

    public static string AssetBundle_InApp
    {
        get
        {
            // Read-only bundles shipped in the app; AssetBundle_OutApp is the writable
            // counterpart.
            return Application.streamingAssetsPath + "/" + NAME_ASSETBUNDLE;
        }
    }
    public static string AssetBundle_OutApp
    {
        get
        {
            return UGFileUtil.instance.writablePath(NAME_ASSETBUNDLE);
        }
    }
    public string writablePath(string name = "")
    {
        // Once a user name is set, every path is inside that user's folder.
        if (string.IsNullOrEmpty(name))
        {
            // Base "/data/" with user "u1" gives "/data/u1/". Named paths go through pathCat and
            // lose the trailing slash, so writablePath("Texture") gives "/data/u1/Texture".
            return m_localUserName.Length > 0 ? pathCat(m_writablePath, m_localUserName) + "/" : m_writablePath;
        }

        return pathCat(writablePath(), name);
    }

    public static string StreamPath
    {
        //此路径内的 包 需要 使用 WWW 调用， ios 下 写双斜杠 file://  
        get { return Application.streamingAssetsPath; }
    }
    public static string AssetBundlePath(string fileName = "")
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return UGFileUtil.instance.writablePath(NAME_ASSETBUNDLE);
        }
        string filePath = UGFileUtil.instance.writablePath(string.Empty) + "/" + NAME_ASSETBUNDLE + "/" + fileName;
        if (UGFileUtil.exit(filePath))
        {
            return "file://" + filePath;
        }

        return Path.Combine(StreamPath, NAME_ASSETBUNDLE + "/" + fileName);
    }
    public static string TexturePath(string fileName = "")
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return UGFileUtil.instance.writablePath(NAME_TEXTURE);
        }
        return UGFileUtil.instance.writablePath(NAME_TEXTURE + "/" + fileName);
    }
    public static string VideoPath(string fileName = "")
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return UGFileUtil.instance.writablePath(NAME_VIDEO);
        }
        return UGFileUtil.instance.writablePath(NAME_VIDEO + "/" + fileName);
    }

    // 获取所有目录
    public static void getAllDirs(string basePath, List<string> result, bool includeSubDir = false)
    {
        DirectoryInfo dir = new DirectoryInfo(basePath);
        if (!dir.Exists)
        {
            return;
        }

        // Starting with an empty prefix keeps the top-level names free of a leading slash.
        getAllDirs(dir, string.Empty, result, includeSubDir);
    }
    static void getAllDirs(DirectoryInfo dir, string prePath, List<string> result, bool includeSubDir = false)
    {
        if (!dir.Exists)
        {
            return;
        }

        // Names are relative to the starting folder and joined with "/": a folder a holding b
        // yields "a" and then "a/b" when includeSubDir is set.
        string tmpPath = prePath;
        if (tmpPath.Length > 0)
        {
            tmpPath = tmpPath + "/";
        }

        DirectoryInfo[] di = dir.GetDirectories();

        for (int j = 0; j < di.Length; j++)
        {

            result.Add(tmpPath + di[j].Name);
            if (includeSubDir)
            {
                getAllDirs(di[j], tmpPath + di[j].Name, result, includeSubDir);
            }
        }
    }

    //获取所有文件
    public static void getAllFiles(string basePath, bool inChildDir, string extList, List<string> result)
    {
        DirectoryInfo dir = new DirectoryInfo(basePath);
        if (!dir.Exists)
        {
            return;
        }

        List<string> extList1 = new List<string>();
        // extList holds '|'-separated search patterns such as "*.png|*.jpg"; an empty string lists
        // every file.
        if (extList.Length > 0)
        {

            string[] lis = extList.Split('|');
            for (int j = 0; j < lis.Length; j++)
            {
                extList1.Add(lis[j]);
            }
        }

        getAllFiles(dir, inChildDir, string.Empty, extList1, result);

    }


    static void getAllFiles(DirectoryInfo dir, bool inChildDir, string prePath, List<string> extList, List<string> result)
    {
        if (!dir.Exists)
        {
            return;
        }

        string tmpPath = prePath;
        if (tmpPath.Length > 0)
        {
            tmpPath = tmpPath + "/";
        }

        // Each pattern is searched on its own, so a file matching two patterns is added twice, and
        // the results are grouped by pattern.
        if (extList.Count > 0)
        {
            for (int j = 0; j < extList.Count; j++)
            {
                FileInfo[] fileInfo = dir.GetFiles(extList[j]);
                for (int i = 0; i < fileInfo.Length; i++)
                {

                    result.Add(tmpPath + fileInfo[i].Name);
                }
            }

        }
        else
        {
            FileInfo[] fileInfo = dir.GetFiles();
            for (int i = 0; i < fileInfo.Length; i++)
            {

                result.Add(tmpPath + fileInfo[i].Name);
            }
        }

        if (inChildDir)
        {
            DirectoryInfo[] di = dir.GetDirectories();

            for (int j = 0; j < di.Length; j++)
            {

                // The subfolder name becomes the prefix, so a file inside ui is reported as
                // "ui/icon.png".
                getAllFiles(di[j], inChildDir, tmpPath + di[j].Name, extList, result);
            }
        }
    }

    //MD5E加密分为 ：1、MD5加密32位， 2、 小写时 md5 小写,大写时 md5 大写
    public static string MD5EncryptFile(string fileName, bool upper = true)
    {
        // The file's own bytes are hashed, so a binary file gives its real MD5.
        byte[] data = readBytes(fileName);
        // BitConverter.ToString gives uppercase hex pairs joined by dashes, such as "AB-CD-...";
        // dropping the dashes leaves 32 characters. A missing file gives string.Empty.
        string md5Text = data == null ? string.Empty : BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(data)).Replace("-", string.Empty);

        return upper ? md5Text : md5Text.ToLower();
    }

    public static string MD5EncryptString(string str, bool upper = true)
    {
        // Null or empty input returns string.Empty rather than a hash.
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] fromData = System.Text.Encoding.UTF8.GetBytes(str);
        byte[] targetDate = md5.ComputeHash(fromData);
        StringBuilder md5Str = new StringBuilder();
        for (int i = 0; i < targetDate.Length; i++)
        {
            // "x2" writes two lowercase hex digits per byte, so the 16-byte digest gives 32
            // characters; upper converts them afterwards.
            md5Str.Append(targetDate[i].ToString("x2"));
        }

        string md5Text = md5Str.ToString();

        if (md5Text.Length != 32)
        {
            Debug.LogError("md5 error");
        }


        if (upper)
        {
            return md5Text.ToUpper();
        }
        else
        {
            return md5Text;
        }
    }
    //从一个字符串中截取字数
    public static string GetString(string text, int length)
    {
        int currentLength = 0;
        StringBuilder result = new StringBuilder();
        char[] chars = text.ToCharArray();
        // Counts display width: chars below 255 count 1 and the rest count 2, stopping once the
        // count reaches length. A wide char can therefore overrun by one: "a中b" with length 2
        // returns "a中", which has width 3.
        for (int i = 0; i != chars.Length; i++)
        {
            if (currentLength >= length)
                break;

            if (chars[i] < 255)
                currentLength += 1;
            else
                currentLength += 2;

            result.Append(chars[i]);
        }
        return result.ToString();
    }

    //移动
    static public void moveFile(string from, string to)
    {
        FileInfo fileInfo = new FileInfo(from);
        // MoveTo throws if to already exists. After the move, from is gone, and File.Delete on an
        // absent path does not throw.
        fileInfo.MoveTo(to);
        File.Delete(from);

    }

    static public void CopyDirectory(string srcdir, string desdir)
    {
        if (!Directory.Exists(srcdir))
        {
            return;
        }
        if (!Directory.Exists(desdir))
        {
            Directory.CreateDirectory(desdir);
        }

        string[] fileList = Directory.GetFileSystemEntries(srcdir);

        // Subfolders are copied recursively and same-named files in desdir are overwritten; a
        // missing srcdir does nothing.
        foreach (string file in fileList)
        {
            if (Directory.Exists(file))
            {
                string tdesdir = Path.Combine(desdir, Path.GetFileName(file));
                CopyDirectory(file, tdesdir);
            }
            else
            {
                string desfile = Path.Combine(desdir, Path.GetFileName(file));
                File.Copy(file, desfile, true);
            }
        }

    }


    static public string pathCat(string basepath, string path)
    {
        // Every trailing slash on basepath is removed and exactly one is added, while path is kept
        // as given: pathCat("C:\\d\\", "x\\y") gives "C:/d/x/y".
        basepath = basepath.Replace('\\', '/');
        path = path.Replace('\\', '/');

        while (basepath.EndsWith("/"))
        {
            basepath = basepath.Substring(0, basepath.Length - 1);
        }
        return (basepath + "/" + path);
    }

    //创建目录
    static public bool createdir(string path)
    {
        DirectoryInfo di = new DirectoryInfo(path);

        // Returns true if the folder already exists or was created, and false if creation throws.
        if (di.Exists)
        {
            return true;
        }

        try
        {
            di = Directory.CreateDirectory(path);
        }
        catch (Exception ee)
        {
            return false;
        }

        return di.Exists;
    }

    //删除目录
    static public bool deleteDir(string path)
    {
        Debug.Log("deleteDir:" + path);
        DirectoryInfo di = new DirectoryInfo(path);

        // An absent folder counts as success; Delete(true) also removes its contents.
        if (di.Exists)
        {
            try
            {
                di.Delete(true);
            }
            catch (Exception ee)
            {
                return false;
            }
        }
        return true;
    }

    //重命名或移动文件
    static public bool rename(string path, string fromfile, string tofile)
    {
        FileInfo fi = new FileInfo(pathCat(path, fromfile));
        if (fi.Exists)
        {
            try
            {
                // Both names are relative to path. The target is deleted first because MoveTo
                // fails on an existing file; a missing fromfile or a failed move returns false.
                deleteFile(pathCat(path, tofile));
                fi.MoveTo(pathCat(path, tofile));
            }
            catch (Exception e)
            {
                return false;
            }
        }
        return fi.Exists;
    }

    //删除文件
    static public bool deleteFile(string path)
    {
        FileInfo fi = new FileInfo(path);
        if (fi.Exists)
        {
            try
            {
                // A read-only file is set to Normal first so Delete can remove it; an absent file
                // returns true.
                if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                {
                    fi.Attributes = FileAttributes.Normal;
                }
                fi.Delete();
            }
            catch (Exception ee)
            {
                return false;
            }
        }
        return true;
    }

    static public bool exitDir(string dirName)
    {
        DirectoryInfo info = new DirectoryInfo(dirName);
        return info.Exists;
    }


    //判断文件是否存在
    static public bool exit(string fileName)
    {
        if(string.IsNullOrEmpty(fileName))
        {
            return false;
        }

        FileInfo info = new FileInfo(fileName);
        if (!info.Exists)
        {
            if(fileName.StartsWith("file://"))
            {
                string strHeader = "file://";
                info = new FileInfo(fileName.Substring(strHeader.Length));
            }
        }

        return info.Exists;
    }    

    //读取数据
    static public string readData(string fileName)
    {
        if (exit(fileName))
        {
            StreamReader reader = null;
            try
            {
                // File.OpenText reads UTF-8; a missing file and a failed open both give
                // string.Empty.
                reader = File.OpenText(fileName);//读取简体汉字 不会出乱码            
            }
            catch (Exception ee)
            {
                return string.Empty;
            }

            string data = reader.ReadToEnd();
            reader.Close();

            return data;
        }
        return string.Empty;
    }

    //写数据
    static public void writeData(string fileName, string data)
    {
        // Deleting first also clears a read-only flag.
        deleteFile(fileName);

        using (StreamWriter writer = new StreamWriter(fileName, false))
        {
            // WriteLine adds a line terminator, so readData returns data plus a newline.
            writer.WriteLine(data);
            writer.Flush();
            writer.Close();
        }
    }

    //读取数据
    static public byte[] readBytes(string fileName)
    {
        if (exit(fileName))
        {
            using (FileStream reader = new FileStream(fileName, FileMode.Open))
            {
                long leng = reader.Length;

                byte[] data = new byte[leng];
                int offset = 0;
                // Reads at most 512 bytes per call until Read returns 0, which also happens once
                // remaining is 0: a 1200-byte file takes 512, 512 and 176. A missing file returns
                // null.
                int remaining = (int)leng;

                // InputStream中有数据可读 
                while (true)
                {
                    int length = reader.Read(data, offset, remaining > 512 ? 512 : remaining);

                    if (length == 0)
                    {
                        break;
                    }

                    offset += length;
                    remaining -= length;
                }
                reader.Close();
                reader.Dispose();
                return data;
            }
        }
        return null;
    }

    static public void writeBytes(string fileName, byte[] data)
    {
        // Deleting first clears any read-only flag, and FileMode.Create then writes exactly
        // data.Length bytes.
        deleteFile(fileName);

        using (FileStream writer = new FileStream(fileName, FileMode.Create))
        {
            writer.Write(data, 0, data.Length);
            writer.Flush();
            writer.Close();
            writer.Dispose();
        }
    }

    static public void writeLine(string fileName, string data)
    {
        // true appends and creates the file if absent, so each call adds one line.
        using (StreamWriter writer = new StreamWriter(fileName, true))
        {
            writer.WriteLine(data);
            writer.Close();
        }
    }
}
