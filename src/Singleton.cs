/*
 * Two singleton holders: a generic base whose instance is made when the type is initialised, and a
 * lazily created writer that appends selected text segments to LogError.txt in the UnityLog folder
 * beside the Assets folder.
 */
using System;
using System.IO;
using UnityEngine;

public class Singleton<T> where T : new()
{
    /// <summary>
    /// For reference types default(T) is null, so new T() is created; for value types the default
    /// value is used.
    /// </summary>
    protected static T instance = default(T) == null ? new T() : default(T);
    public static T Instance
    {
        get
        {
            return instance;
        }
    }
    protected Singleton()
    { }
}
public class SingleWriteErrorText
{
    static SingleWriteErrorText intence;
    private string log = Application.dataPath + "/../UnityLog/LogError.txt";

    public static SingleWriteErrorText Instance
    {
        get
        {
            if (intence == null)
            {
                intence = new SingleWriteErrorText();
            }
            return intence;
        }
    }

    /// <summary>
    /// Splits on '|' and writes, one per line, only the segments that contain a space, '&amp;', '$'
    /// or '#'; for example "a b|xyz|c#d" writes "a b" and "c#d".
    /// </summary>
    public void WriteErrorText(string outPut)
    {
        string[] line = outPut.Split('|');
        int searchrow = line.Length;
        if (searchrow > 0)
        {
            for (int i = 0; i < searchrow; i++)
            {
                if (line[i].Contains(" "))
                {
                    Write(line[i]);
                }
                else if (line[i].Contains("&"))
                {
                    Write(line[i]);
                }
                else if (line[i].Contains("$"))
                {
                    Write(line[i]);
                }
                else if (line[i].Contains("#"))
                {
                    Write(line[i]);
                }
                else
                {
                }
            }
        }

    }

    /// <summary>
    /// Opens the file in append mode on each call; an IOException is logged as a warning and that
    /// segment is not written.
    /// </summary>
    private void Write(string str)
    {
        str += "\n";
        try
        {
            FileStream l = new System.IO.FileStream(log, FileMode.Append);
            Byte[] outInfo = System.Text.Encoding.UTF8.GetBytes(str);
            l.Write(outInfo, 0, outInfo.Length);
            l.Close();
        }
        catch (IOException e)
        {
            Civilization.Launch.Helpers.LogHelper.LogWarning(e.ToString());
        }
    }
}
