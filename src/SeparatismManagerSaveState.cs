/*
 * Writes and reads the province list as one flat binary record: a count, then each province's id,
 * value, conversion flag and days done. LoadObject has to read the fields in exactly the order and
 * with the types that SaveObject writes them, or every later field is misread.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Realpolitiks.Separatism
{
    /// <summary>
    /// Saved state of the separatism manager: each province's separatism value and its running
    /// conversion.
    /// </summary>
    [Serializable]
    public class SeparatismManagerSaveState
    {
        [Serializable]
        public class ProvinceState
        {
            public string provinceId;
            public float value;
            public bool converting;
            public int conversionDaysDone;
        }

        public List<ProvinceState> provinces = new List<ProvinceState>();

        public void SaveObject(BinaryWriter writer)
        {
            writer.Write(provinces.Count);
            for (int i = 0; i < provinces.Count; i++)
            {
                writer.Write(provinces[i].provinceId);
                writer.Write(provinces[i].value);
                writer.Write(provinces[i].converting);
                writer.Write(provinces[i].conversionDaysDone);
            }
        }

        public void LoadObject(BinaryReader reader)
        {
            // Clearing first makes a load replace the list, so loading twice does not double the
            // provinces.
            provinces.Clear();
            // A count of zero leaves the list empty, and a stream that ends early makes the reader
            // throw.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ProvinceState state = new ProvinceState();
                state.provinceId = reader.ReadString();
                state.value = reader.ReadSingle();
                state.converting = reader.ReadBoolean();
                state.conversionDaysDone = reader.ReadInt32();
                provinces.Add(state);
            }
        }
    }
}
