/*
 * Resolves image names to streams of resources embedded in one assembly, limited to a single
 * folder. On the first search, FindImageStream loads the assembly (this one when no assembly name
 * is set) and its resource list. It then scans for a resource ending in ".folder.name.ext" and
 * caches the match, or the miss, per name. That first scan also fixes the source state:
 * Initialized when a scanned resource lies under the folder, Disabled otherwise, after which each
 * search returns false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;


namespace PelriNo.Images
{
    [Browsable(false)]
    public class SysaVelAssemblyResourceImageSource : ImageSource
    {
        public const string DefaultImagesFolder = "Images";
        string imagesFolder = DefaultImagesFolder;
        bool isImagesFolderFound = false;
        private string assemblyName;
        Assembly imageAssembly;
        string[] resourceNames;
        /// <summary>
        /// Per-name cache of the resolved resource name, ignoring case; a null value records that
        /// no resource matched.
        /// </summary>
        Dictionary<string, string> imageToResourceNameMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> imageNamesMap = new Dictionary<string, string>();
        private bool hasImageNamesMap = false;

        public SysaVelAssemblyResourceImageSource(string folderName)
            : this(null, folderName)
        {

        }
        /// <summary>
        /// A null or empty folder keeps DefaultImagesFolder. A null assemblyName makes searches use
        /// the executing assembly.
        /// </summary>
        public SysaVelAssemblyResourceImageSource(string assemblyName, string imagesFolder)
        {
            this.imagesFolder = DefaultImagesFolder;
            imageToResourceNameMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            imageNamesMap = new Dictionary<string, string>();
            this.assemblyName = assemblyName;
            if (!String.IsNullOrEmpty(imagesFolder))
            {
                this.imagesFolder = imagesFolder;
            }
        }
        /// <summary>
        /// Takes the second-to-last dot segment of each resource as the name, so
        /// "PelriNo.Images.Images.Save.png" gives key and value "Save". Because the size part is
        /// empty, keys equal values, and the lookup in FindImageStream leaves a known name
        /// unchanged.
        /// </summary>
        private void BuildImageNamesMap()
        {
            hasImageNamesMap = true;
            lock (imageNamesMap)
            {
                foreach (var resourse in this.resourceNames)
                {
                    string[] elements = resourse.Split('.');

                    string ext = elements[elements.Length - 1];
                    string name = elements[elements.Length - 2];
                    string size = string.Empty;
                    string key = name + size;
                    this.imageNamesMap[key] = name;
                }

            }
        }
        protected override bool FindImageStream(string imageName, out string imageUrl, out Stream imageStream, out string resourceName, string imageFolder)
        {
            imageUrl = null;
            imageStream = null;
            resourceName = null;
            if (this.ImageSourceState == ImageSourceState.Disabled)
            {
                return false;
            }
            // The state leaves NotInitialized only after a scan below, so a call with an empty
            // name repeats this load on the next call.
            if (ImageSourceState == ImageSourceState.NotInitialized)
            {

                if (String.IsNullOrEmpty(AssemblyName))
                    imageAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                else
                    imageAssembly = ReflectionHelper.LoadAssembly(AssemblyName, Directory.GetCurrentDirectory());

                if (imageAssembly == null)
                {
                    Tracing.Tracer.LogWarning("The '{0}' images resource assembly is not found", AssemblyName);
                    ImageSourceState = ImageSourceState.Disabled;
                    return false;
                }
                resourceNames = imageAssembly.GetManifestResourceNames();


            }
            if (imageAssembly != null)
            {

                if (!this.hasImageNamesMap)
                {
                    BuildImageNamesMap();
                }
                if (imageNamesMap.ContainsKey(imageName))
                {
                    imageName = imageNamesMap[imageName];
                }

                lock (imageToResourceNameMap)
                {
                    // The scan runs only for a non-empty name that is not cached yet. A cached
                    // name takes resourceName from the cache, which may be null.
                    if (!String.IsNullOrEmpty(imageName) && !imageToResourceNameMap.TryGetValue(imageName, out resourceName))
                    {  // precise image search
                        // With folder "Images" and name "Save" this is ".Images.Save.".
                        // ChangeExtension below swaps the trailing dot for each resource's own
                        // extension, giving ".Images.Save.png", which is compared, ignoring case,
                        // against the end of "PelriNo.Images.Images.Save.png".
                        string findResourceName = "." + imageFolder + "." + imageName + ".";
                        findResourceName = findResourceName.Replace('\\', '.');
                        foreach (string name in resourceNames)
                        {
                            if (!isImagesFolderFound)
                            {
                                // Only resources visited before a match are checked, and the flag
                                // stays true once set.
                                isImagesFolderFound = name.Contains("." + imageFolder + ".");
                            }
                            if (name.EndsWith(Path.ChangeExtension(findResourceName, Path.GetExtension(name)), StringComparison.OrdinalIgnoreCase))
                            {
                                resourceName = name;
                                break;
                            }
                        }
                        // Only the first scan decides the state; later scans leave it as it is.
                        if (ImageSourceState == ImageSourceState.NotInitialized)
                        {
                            if (isImagesFolderFound)
                            {
                                ImageSourceState = ImageSourceState.Initialized;
                            }
                            else
                            {
                                ImageSourceState = ImageSourceState.Disabled;
                            }
                        }
                        // The key is checked and added under one lock, so it is not added twice. A
                        // null resourceName is stored as a miss.
                        imageToResourceNameMap.Add(imageName, resourceName);
                    }


                }
            }


            // Returns true with the manifest resource stream only when a resource name was
            // resolved, either by the scan or from the cache.
            if (!String.IsNullOrEmpty(resourceName))
            {
                imageStream = imageAssembly.GetManifestResourceStream(resourceName);
                return true;
            }
            return false;
        }
        public string AssemblyName
        {
            get { return assemblyName; }
            set { assemblyName = value; }
        }
        public string AssemblyVersion
        {
            // Empty until FindImageStream has loaded the assembly.
            get { return imageAssembly != null ? ReflectionHelper.GetAssemblyVersion(imageAssembly).ToString() : String.Empty; }
        }
        public override List<string> GetImageNames()
        {

            List<string> result = new List<string>();
            // Loads the assembly on every call, apart from the one FindImageStream keeps.
            Assembly asm = String.IsNullOrEmpty(this.AssemblyName) ? Assembly.GetExecutingAssembly() : ReflectionHelper.LoadAssembly(this.AssemblyName, @"");
            string[] resourceNames = asm.GetManifestResourceNames();
            foreach (string resourceName in resourceNames)
            {
                // The prefix is the assembly name with ".v20.1" removed, followed by the folder,
                // for example "PelriNo.Images.Images.". A resource
                // "PelriNo.Images.Images.Save.png" then yields "Save.png" and finally "Save".
                string find = (String.IsNullOrEmpty(this.AssemblyName) ? asm.GetName().Name : this.AssemblyName).Replace(".v20.1", "") + "." + this.imagesFolder + ".";
                if (resourceName.StartsWith(find))
                {
                    int pindex = resourceName.IndexOf(find) + find.Length;
                    string fileName = resourceName.Substring(pindex, resourceName.Length - pindex);
                    string name = Path.GetFileNameWithoutExtension(fileName);
                    result.Add(name);
                }
            }
            return result;
        }
        public override string ToString()
        {
            // Once the source is initialized or disabled, a note is added only for a missing
            // assembly or for a folder that the first scan did not see.
            string stateDescription = GetType().Name + ", " + assemblyName + ", " + imagesFolder;
            if (ImageSourceState != ImageSourceState.NotInitialized)
            {
                if (imageAssembly == null)
                {
                    stateDescription += " - cannot find the assembly";
                }
                else if (!isImagesFolderFound)
                {
                    stateDescription += " - cannot find the folder with images";
                }
            }
            else
            {
                stateDescription += " - the source is not initialized";
            }
            return stateDescription;
        }
    }
}
