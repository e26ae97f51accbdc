/*
 * Translates keys by searching the loaded LangData in order. Building a Lang sets the static
 * language index and data for every later call, and until then keys come back unchanged.
 */
using DataLang;

public class Lang
{
	private static int idioma;
	private static LangData datos;

	public Lang(int idioma, LangData datos)
	{
		Lang.idioma = idioma;
		Lang.datos = datos;
	}

	public static string Tradu(string clave)
	{
		if (datos != null)
		{
			foreach (LangData.InfoStruct i in datos.info)
			{
				if (i.key == clave)
					return idioma >= 0 && idioma < i.subInfo.Length ? i.subInfo[idioma] : clave;
			}
		}
		return clave;
	}
}
