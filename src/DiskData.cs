/*
 * Keeps the player's settings and progress in one save file under persistentDataPath. The public
 * fields are turned into JSON, wrapped in DataForDisk and written with BinaryFormatter. Building
 * an instance loads that file or, on first launch, sets defaults and writes the file at once. Only
 * after loading does the instance become the one returned by Instance. ToBytes gives the same JSON
 * as bytes for storage outside the file.
 */
using Hooks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class DiskData
{
    #region Singleton
    private static DiskData instance = null;
    public static DiskData Instance
    {
        get { return instance; }
    }
    #endregion

    #region constructor
    public DiskData()
    {
        // Instance is set after loading, so any code reached during LoadFromDisk, including the
        // first SaveToDisk, still sees the earlier value of Instance, or null.
        LoadFromDisk();

        instance = this;
    }
    #endregion

    #region Data class
    [Serializable]
    public class DataForDisk
    {
        public string info;
    }

    // Solo permite deserializar el contenedor de datos guardados
    private sealed class DataForDiskBinder : SerializationBinder
    {
        /// <summary>
        /// Any type name other than DataForDisk's throws SerializationException. The exception
        /// leaves Deserialize and also the constructor, because LoadFromDisk does not catch it.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(DataForDisk).FullName)
            {
                return typeof(DataForDisk);
            }
            throw new SerializationException("Tipo no permitido: " + typeName);
        }
    }
    #endregion

    #region Variables

    public int langIndex;
    public bool mostrarImagenPerfil;
    public bool sonido;
    public long ultimoMensajeGremio;
    public string lastMsgGremioID; //ID of the last message sent by this user
    public List<GremioHook.GremioMensaje> mensajes = new List<GremioHook.GremioMensaje>();
    public short partidasAntesDeADS;//Current partidas jugadas
    public int victoriasTotales;
    public bool puntuoPlayStore;

    private static Dictionary<string, int> sv;
    #endregion

    #region Disk
    private void LoadFromDisk()
    {
        if (File.Exists(Application.persistentDataPath + "/TrucoNatEliteGuardado.sav")) // Si EXISTE el archivo de guardado en persistentDataPath...
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new DataForDiskBinder();
            DataForDisk data;
            using (FileStream stream = File.Open(Application.persistentDataPath + "/TrucoNatEliteGuardado.sav", FileMode.Open))
            {
                data = (DataForDisk)bf.Deserialize(stream);
            }

            // Only keys present in the JSON overwrite fields. Fields missing from an older file
            // keep their initial values, such as the empty mensajes list.
            JsonUtility.FromJsonOverwrite(data.info, this);

            Debug.Log("Cargados datos del disco.");
        }
        else // Si la persona a abierto por primera vez el juego
        {
            // A "Spanish" system language gives index 0. English and every other language give 1.
            switch (Application.systemLanguage.ToString())
            {
                case "Spanish":
                    langIndex = 0;
                    break;
                case "English":
                    langIndex = 1;
                    break;
                default:
                    langIndex = 1;
                    break;
            }
            mostrarImagenPerfil = true;
            sonido = true;

            partidasAntesDeADS = 1;
            puntuoPlayStore = false;
            victoriasTotales = 0;
            // The file is written straight away, so the next launch goes down the loading branch.
            SaveToDisk();
        }
    }

    // Transformar los datos en un array que pueda ser guardado en bd
    public byte[] ToBytes()
    {
        return System.Text.Encoding.Default.GetBytes(JsonUtility.ToJson(this));
    }

    public void SaveToDisk()
    {
        if (File.Exists(Application.persistentDataPath + "/TrucoNatEliteGuardado.sav")) // Si EXISTE el archivo de guardado en persistentDataPath...
        {
            BinaryFormatter bf = new BinaryFormatter();
            // This branch opens the existing file and the other creates a new one. Both write the
            // same wrapped JSON.
            FileStream stream = File.Open(Application.persistentDataPath + "/TrucoNatEliteGuardado.sav", FileMode.Open);

            DataForDisk data = new DataForDisk();
            data.info = JsonUtility.ToJson(this);

            bf.Serialize(stream, data);
            stream.Close();

            Debug.Log("Guardados datos.");
        }
        else
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream stream = File.Create(Application.persistentDataPath + "/TrucoNatEliteGuardado.sav");

            DataForDisk data = new DataForDisk();
            data.info = JsonUtility.ToJson(this);

            bf.Serialize(stream, data);
            stream.Close();

            Debug.Log("Creados datos en el disco.");
        }
    }
    #endregion
}
