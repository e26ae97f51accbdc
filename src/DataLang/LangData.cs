/*
 * Asset that holds a list of entries, each a string key paired with an array of strings, and can
 * be created from the editor's asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DataLang
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObject/LangDictionary", order = 3)]
    public class LangData : ScriptableObject
    {
        public List<InfoStruct> info = new List<InfoStruct>();
        [System.Serializable]
        public struct InfoStruct
        {
            public string key;
            public string[] subInfo;
        }
    }
}
