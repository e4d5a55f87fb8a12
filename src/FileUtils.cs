/*
 * Reads and writes text and binary files under Unity's persistent data path. When a config file
 * has not been saved there, it falls back to bundled Resources text. Paths are built by joining
 * folder and name with a doubled slash. GsGameData calls ReadFile for every config table; the
 * other methods write files, download an asset bundle into the persistent path, and load or delete
 * bundles.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using LitJson;
using Assets.Scripts.Game.Framework;
/// <summary>
/// 存储读取数据管理器
/// </summary>
public class FileUtils : Singleton<FileUtils>{

    string infoall;
    public GUISkin skin;

    /// <summary>
    /// 写出文件  使用persistentDataPath，cs的保存在persistentDataPath下
    /// </summary>
    /// <param name="name">名称</param>
    /// <param name="info">字符串数据</param>
    public void WriteFile(string name, string info)
    {
        Debug.Log("写文件");
        WriteFile(name, info, true);
    }

    /// <summary>
    /// overwrite true replaces an existing file's contents and false appends to it; a missing file
    /// is created either way. info is written followed by a line terminator, so each append adds
    /// one line.
    /// </summary>
    public void WriteFile(string name, string info, bool overwrite)
    {
        StreamWriter sw;
        FileInfo t = new FileInfo(Application.persistentDataPath + "//" + name);
        if (!t.Exists)
        {
            //	如果此文件不存在则创建
            sw = t.CreateText();
        }
        else
        {
            //	如果此文件存在则打开
            if (overwrite)
            {
                sw = t.CreateText();	//	覆盖
            }
            else
            {
                sw = t.AppendText();	//	追加
            }
          
        }
     
        //以行的形式写入信息
        sw.WriteLine(info);
        //	关闭流
        sw.Close();
        //	销毁流
        sw.Dispose();
        Debug.Log("写入成功");
    }




    /// <summary>
    /// Unlike WriteFile, the folder comes from the caller, and an existing file is always
    /// overwritten.
    /// </summary>
    public void CreateFile(string path, string name, string info)
    {
        StreamWriter sw;
        FileInfo t = new FileInfo(path + "//" + name);
        if (!t.Exists)
        {
            //	如果此文件不存在则创建
            sw = t.CreateText();
        }
        else
        {
            //	如果此文件存在则打开
            sw = t.CreateText();	//	覆盖
        }

        //以行的形式写入信息
        sw.WriteLine(info);
        //	关闭流
        sw.Close();
        //	销毁流
        sw.Dispose();

    }

	/// <summary>
	/// 读取配置文件
	/// </summary>
	/// <returns>The file.</returns>
	/// <param name="name">Name.</param>
	public string LoadFile(string name)
	{
        Debug.Log("读取完成");
        // Reads the exact name with no extension added. It returns an empty string when the file
        // doesn't exist, which looks the same as an existing empty file.
        FileInfo t = new FileInfo(Application.persistentDataPath + "//" + name );
        if (!t.Exists)
        {
			return string.Empty;
		}
        StreamReader sr = null;
        sr = t.OpenText();
        string _info = sr.ReadToEnd();
        sr.Close();
        sr.Dispose();
        return _info;
	}

    /// <summary>
    /// 读取数据
    /// </summary>
    /// <param name="name">读的</param>
    /// <returns>返回字符串数据</returns>
    public string ReadFile(string name)
    {

        // Saved copies carry a .txt extension, while Resources.Load takes the name without one, so
        // one name finds the same table in both places. A saved file takes precedence over the
        // bundled asset.
        FileInfo t = new FileInfo(Application.persistentDataPath + "//" + name + ".txt");
        if (!t.Exists)
        {
            //  不存在文件则读取资源内容
            TextAsset catch_TXT;
            catch_TXT = new TextAsset();
            catch_TXT = (TextAsset)Resources.Load(name);
            return catch_TXT.ToString();
        }
        StreamReader sr = null;
        sr = t.OpenText();
        string _info = sr.ReadToEnd();
        sr.Close();
        sr.Dispose();
        
        return _info;
    }


    /// <summary>
    /// 请求的Www路径
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="name">Name.</param>
    IEnumerator LoadBundleFromWWW(string path,string name)
    {
        // This is a coroutine, so it runs only when started with StartCoroutine; the yield waits
        // until the download completes.
        WWW bundle = new WWW(path + "//" + name);
        yield return bundle;
        // A failed download saves nothing.
        if(bundle.isDone && bundle.error == null)
        {
            byte[] model = bundle.bytes;
            int length = model.Length;
            // The saved file keeps the name it had at the source path.
            CreateBundleFile(Application.persistentDataPath, name, model, length);
        }
    }

    /// <summary>
    /// 写二进制文件
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="name">Name.</param>
    /// <param name="info">Info.</param>
    /// <param name="length">Length.</param>
    void CreateBundleFile(string path, string name, byte[] info,int length)
    {
       	// 文件流信息
        StreamWriter sw;
        FileInfo t = new FileInfo(path + "//" + name);
        if (!t.Exists)
        {
            //	如果此文件不存在则创建
            sw = t.CreateText();
        }
        else
        {
            //	如果此文件存在则打开
            sw = t.CreateText();	//	重写
        }
        //写入二进制信息
        sw.BaseStream.Write(info, 0, length);
        //	关闭流
        sw.Close();
        //	销毁流
        sw.Dispose();
        Debug.Log("写入完成");
    }

    /// <summary>
    /// 读取本地 ab包
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="name">Name.</param>
    public AssetBundle LoadLocalBundle(string path, string name)
    {

        // Loads from the folder given here, which need not be the persistent path that
        // LoadBundleFromWWW writes to.
        return AssetBundle.LoadFromFile(path + "//" + name);
        
    }

    /// <summary>
    /// 删除文件  
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="name">Name.</param>
    void DeleteFile(string path, string name)
    {
        File.Delete(path + "//" + name);

    }



}
