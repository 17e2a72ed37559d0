/*
 * Reads and writes whole text or binary files and resolves every file name through
 * pathForDocumentsFile. That method picks a base folder by platform: the app's Documents folder on
 * iOS, a map data folder on Android, and a P0043 folder next to the data folder elsewhere. The
 * readers return null when the file does not exist.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections.Generic;

public static class KSFileUtilAPI  {
	
	// write text to file
	public static void writeStringToFile(string str, string filename) {
        string path = pathForDocumentsFile(filename);

        // FileMode.Create replaces any existing file, so its previous contents are lost.
        FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
        StreamWriter streamWriter = new StreamWriter(fileStream);

        streamWriter.WriteLine(str);

        streamWriter.Close();
        fileStream.Close();
	}

    public static void writeStringToFileEX(string[] str, string filename) {
        string path = pathForDocumentsFile(filename);

        FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
        // Encoding.UTF8 writes a byte order mark at the start, unlike the default encoding of the
        // StreamWriter in writeStringToFile.
        StreamWriter streamWriter = new StreamWriter(fileStream, System.Text.Encoding.UTF8);

        for(int i= 0; i< str.Length; i++){
            streamWriter.WriteLine(str[i]);
        }
        
        streamWriter.Close();
        fileStream.Close();
    }

    // read text from file return null if file does not exist 
    public static string readStringFromFile(string filename)
	{
		string path = pathForDocumentsFile(filename);
		
		if (File.Exists(path))
		{
            {
				FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                StringBuilder sb = new StringBuilder();
                using(StreamReader reader = new StreamReader(fileStream)) {
					
				    // Lines are rejoined with a line feed and the final one is removed, so a file
				    // with lines a and b, each ending in CR LF, comes back as a, LF, b.
				    while (reader.Peek() >=0)         
				 	{
					    sb.Append(reader.ReadLine());
                        sb.Append('\n');
				 	}
				 	if (sb.Length > 0)
				 	{
				 	    sb.Remove(sb.Length - 1, 1);
				 	}
					
				    reader.Close();
				}
				
				fileStream.Close();
				
				return sb.ToString();
			}
		}
		
		return null;
	}

    // read text from file return null if file does not exist 
    public static string[] readStringFromFileEX(string filename)
    {
        string path = pathForDocumentsFile(filename);

        if (File.Exists(path))
        {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            List<string> lines = new List<string>();

            int lineCount = 0;
            {
                using (StreamReader reader = new StreamReader(fileStream))
                {
                    // Line endings are dropped; an empty file gives an empty array, not null.
                    while (reader.Peek() >= 0)
                    {
                        lines.Add(reader.ReadLine());
                        lineCount++;
                    }
                    reader.Close();
                }
            }

            string[] result = new string[lineCount];

            for(int j = 0; j < lineCount; j++)
            {
                result[j] = lines[j];
            }

            return result;
        }
        return null;
    }

    // read bytes from file return null if file does not exist 
    public static byte[] readByteFromFile(string filename)
    {
        string path = pathForDocumentsFile(filename);

        byte[] byteArray = null;

        if (File.Exists(path))
        {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            // The array is sized to the whole file and filled by one Read call.
            byteArray = new byte[fileStream.Length];
            fileStream.Read(byteArray, 0, (int)fileStream.Length);
            fileStream.Close();

            return byteArray;
        }
        return null;
    }

	public static string pathForDocumentsFile(string filename)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// Drops the last five characters of the data path, then its last folder, before adding
			// Documents; /var/x/App.app/Data becomes /var/x/App.app, then /var/x, then
			// /var/x/Documents/file.
			string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			path = path.Substring(0, path.LastIndexOf('/'));
			return Path.Combine(Path.Combine(path, "Documents"), filename);
		}

		if (Application.platform == RuntimePlatform.Android)
		{
            string orgDataPath = KSMain.Instance.s_Path_MapDataPath;
            // The standalone test flag replaces the configured folder with a fixed folder on
            // device storage.
            if(KSUtilAPI.s_bStandalonetest == true)
            {
                orgDataPath = "/storage/emulated/0/MapData/P0043/";
            }
            // The name is appended without a separator, so the base folder must end with a slash.
            string filePath = orgDataPath + filename;
            KSUtilAPI.Log("pathForDocumentsFile : " + filePath);
            return orgDataPath + filename;
		}

        string dataPath = Application.dataPath + "/../P0043/";
        return dataPath + filename;
	}

}
