/*
 * Small helpers shared by the scripts. ReadAllText reads a file through WWW, because on Android
 * StreamingAssets lies inside the package and can't be opened as a plain file. easeOutQuad is the
 * quadratic ease-out that Page's settle animation calls each frame.
 */
using UnityEngine;

public class Util
{
    public static string ReadAllText(string path)
    {
        WWW www = new WWW(path);
        while (!www.isDone)
        { }

        string text = www.text;
        www.Dispose();
        return text;
    }

    public static float easeOutQuad(float from, float to, float t)
    {
        to -= from;
        return -to * t * (t - 2) + from;
    }
}
