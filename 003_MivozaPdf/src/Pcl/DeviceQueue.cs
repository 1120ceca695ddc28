using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.TrueType;

namespace Mivoza.Pdf.Pcl
{
    internal class DeviceQueue : TemplateDictionary
    {
        private int fontIndex;

        internal DeviceQueue(Stream stream)
        {
            node = stream;
        }

        internal int AttachOutline
        {
            get { return fontIndex; }
            set { fontIndex = value; }
        }

        protected override void AllocateXmlFile()
        {
            var isValid = true;
            if (node != null)
            {
                pathID = new BinaryReader(node);
                
                var trueTag = (uint) 0x74727565;
                var ottoTag = (uint) 0x4F54544F;
                var ttcfTag = (uint) 0x74746366;
                var version = LoadIcon(pathID);
                if (version == ttcfTag)
                {
                    LoadIcon(pathID);
                    var fontCount = LoadIcon(pathID);
                    if (fontIndex < 0 || fontIndex >= fontCount)
                        throw new System.ArgumentOutOfRangeException("fontIndex",
                            "Font index cannot be less than zero or greater than number of fonts in the collection.");
                    var offsets = new uint[fontCount];
                    for (var index = 0; index < fontCount; index++)
                        offsets[index] = LoadIcon(pathID);
                    pathID.BaseStream.Seek(offsets[fontIndex], SeekOrigin.Begin);
                    version = LoadIcon(pathID);
                }

                lockInstance = new OffsetTable();
                lockInstance.SfntVersion = version/65536f;
                if (lockInstance.SfntVersion == 1.0 || version == trueTag || version == ottoTag)
                {
                    lockInstance.NumTables = SortFile(pathID);
                    lockInstance.SearchRange = SortFile(pathID);
                    lockInstance.EntryRange = SortFile(pathID);
                    lockInstance.RangeShift = SortFile(pathID);
                    fontList = new System.Collections.Generic.Dictionary<string, DirectoryEntry>();
                    for (var tableIndex = 0; tableIndex < lockInstance.NumTables; tableIndex++)
                    {
                        var entry = new DirectoryEntry();
                        entry.Tag = LoadIcon(pathID);
                        entry.CheckSum = LoadIcon(pathID);
                        entry.Offset = LoadIcon(pathID);
                        entry.Length = LoadIcon(pathID);

                        FindDockingPane[entry.TagName] = entry;
                    }
                }
                else
                {
                    isValid = false;
                }
            }
            if (isValid)
            {
                TestQueue();
                pathID = null;
            }
        }

        protected override DirectoryEntry ToggleEmulator(string tableName)
        {
            DirectoryEntry entry = null;
            if (FindDockingPane.ContainsKey(tableName))
                entry = FindDockingPane[tableName];
            return entry;
        }
    }
}
