/*
 * Keeps the last awakened console as a static instance. Log always writes to the Unity log, and
 * once an instance exists it also appends a colored rich-text line. GetCommand reads the input and
 * clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FavConsole : MonoBehaviour
{
	private static FavConsole ins;
	public Text tLog;
	public InputField input;

	void Awake()
	{
		ins = this;
	}

	public static void Log(string texto, Color color)
	{
		Debug.Log(texto);
		if (ins != null)
			ins.tLog.text += $"<color=#{(int)(color.r * 255):X2}{(int)(color.g * 255):X2}{(int)(color.b * 255):X2}>{texto}</color>\n";
	}

	public static string GetCommand()
	{
		string command = ins.input.text;
		ins.input.text = string.Empty;
		return command;
	}
}
