using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;

namespace RenviLix
{
    /// <summary>
    /// Reads a packed animation: a resource-only .NET assembly (signed, checked by the caller)
    /// whose assembly version is the pack version, with an embedded resource "Config.json"
    /// (Animation_Data_Json) and one embedded resource per frame image, named as the frame's Image.
    /// The assembly is only read, never loaded.
    /// </summary>
    public class ImageDllHelper
    {
        public Dictionary<string, dynamic> GetAnimation_Dll(string path)
        {
            Dictionary<string, dynamic> result = new Dictionary<string, dynamic>();
            Dictionary<string, Bitmap> bitmaps = new Dictionary<string, Bitmap>();

            using (PEReader peReader = new PEReader(File.OpenRead(path)))
            {
                MetadataReader reader = peReader.GetMetadataReader();
                result["version"] = reader.GetAssemblyDefinition().Version.ToString();
                DirectoryEntry resources = peReader.PEHeaders.CorHeader.ResourcesDirectory;
                BlobReader blob = peReader.GetSectionData(resources.RelativeVirtualAddress).GetReader(0, resources.Size);

                foreach (ManifestResourceHandle handle in reader.ManifestResources)
                {
                    ManifestResource resource = reader.GetManifestResource(handle);
                    if (!resource.Implementation.IsNil)
                        continue;
                    string name = reader.GetString(resource.Name);
                    blob.Offset = (int)resource.Offset;
                    byte[] data = blob.ReadBytes(blob.ReadInt32());

                    if (name == "Config.json")
                        result["config"] = new StreamReader(new MemoryStream(data)).ReadToEnd();
                    else
                        bitmaps[name] = new Bitmap(new MemoryStream(data));
                }
            }

            result["bitmaps"] = bitmaps;
            return result;
        }
    }
}
