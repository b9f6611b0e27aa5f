/*
 * Loads one province's local region data file into a list of LocalRegion records as a ThreadJob
 * subclass. The constructor builds the file path from a path prefix and the province id. Execute
 * reads records until the end of the file or until isBreak is cleared, which Stop does. Destroy
 * clears the loaded list.
 */
using Civilization;
using Civilization.GameLogic.Tools;
using Civilization.Launch.Helpers;
using System.Collections.Generic;
using System.IO;

namespace Civilization.GameLogic.UI
{
    public class LoadLocalRegionThread : ThreadJob
    {
        public int ProvinceId { get; private set; }
        private string path;
        public List<LocalRegion> datas { get; private set; }
        /// <summary>
        /// Acts as a continue flag: while true the read loop runs, and setting it false (from Stop
        /// or after a read error) ends the loop before the next record.
        /// </summary>
        public bool isBreak { get; set; }
        public LoadLocalRegionThread(int provinceId)
        {
            isBreak = true;
            ProvinceId = provinceId;
            path = API.StringHelper.StringBuilder(LocalPathDefine.mLocalRegionDataPath, ProvinceId);
        }

        public override void Execute()
        {
            if (File.Exists(path))
            {
                // The list is created only when the file exists, so datas stays null for a missing
                // file.
                this.datas = new List<LocalRegion>();
                try
                {
                    using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader binaryReader = new BinaryReader(fileStream))
                        {
                            // Each record is two Int32 values followed by a byte block whose
                            // length is the second value, so a second value of 5 means 8 header
                            // bytes then 5 payload bytes.
                            while (isBreak && binaryReader.BaseStream.Position < binaryReader.BaseStream.Length)
                            {
                                LocalRegion localRegion = new LocalRegion();
                                localRegion.count = binaryReader.ReadInt32();
                                int count = binaryReader.ReadInt32();
                                localRegion.bytes = binaryReader.ReadBytes(count);
                                this.datas.Add(localRegion);
                            }
                        }
                    }
                }
                catch (EndOfStreamException ex)
                {
                    // A truncated header ends up here, and records added before it stay in datas.
                    isBreak = false;
                    LogHelper.LogError(ex.ToString());
                }
                catch (IOException ex2)
                {
                    isBreak = false;
                    LogHelper.LogError(ex2.ToString());
                }
            }
        }

        public override bool Equals(object obj)
        {
            LoadLocalRegionThread loadLocalRegionThread = obj as LoadLocalRegionThread;
            // Two jobs are equal when they target the same province, whatever data they have
            // loaded.
            return loadLocalRegionThread != null && loadLocalRegionThread.ProvinceId == ProvinceId;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override void Stop()
        {
            isBreak = false;
            base.Stop();
        }
        public override void Destroy()
        {
            if (datas != null)
            {
                this.datas.Clear();
                this.datas = null;
            }
            base.Destroy();
        }
    }
}
