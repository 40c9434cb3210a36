using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Media.Imaging;
using FantasyNet;

namespace FENROREX.FENTEVIA.Model.DefectDataLayer
{
    /// <summary>
    /// Decodes the defect image files of the cache folder on the thread pool into frozen images,
    /// which any thread may hand to the UI.
    /// </summary>
    public class DefectImageProvider : IDefectIconProvider, IDefectImageProvider
    {
        private readonly IDefectImageFiles _files;

        public DefectImageProvider(IDefectImageFiles files)
        {
            _files = files;
        }

        public IObservable<IOption<BitmapImage>> GetIconData(int processId, int defectUniId, int[] partIds)
        {
            return Observable.Start(() => Decode(_files.GetIconFile(processId, defectUniId, partIds).SomeOrNone()).Some());
        }

        public IEnumerable<IObservable<IOption<BitmapImage>>> GetImages(int defectUniId, int processId, int[] partIds)
        {
            return _files.GetImageFiles(defectUniId, processId, partIds)
                .Select(file => Observable.Start(() => Decode(file).Some()))
                .ToList();
        }

        /// <summary>The image of the file, or null when the file is absent.</summary>
        private static BitmapImage Decode(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }

            var image = new BitmapImage();
            using (var stream = File.OpenRead(file))
            {
                // OnLoad reads the whole file before EndInit returns, so the stream may close.
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }

            image.Freeze();
            return image;
        }
    }
}
