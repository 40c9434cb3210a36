using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using FantasyNet;

namespace FENROREX.FENTEVIA.Model.DefectDataLayer
{
    /// <summary>
    /// The images of a defect for the image slider.
    /// </summary>
    public interface IDefectImageProvider
    {
        /// <summary>One image each, of the defect of the process, that shows one of the parts; None for an absent file.</summary>
        IEnumerable<IObservable<IOption<BitmapImage>>> GetImages(int defectUniId, int processId, int[] partIds);
    }
}
