using System;
using System.Windows.Media.Imaging;
using FantasyNet;

namespace FENROREX.FENTEVIA.Model.DefectDataLayer
{
    /// <summary>
    /// The tile icon of a defect.
    /// </summary>
    public interface IDefectIconProvider
    {
        /// <summary>The icon of the defect of the process that shows one of the parts; None when there is none.</summary>
        IObservable<IOption<BitmapImage>> GetIconData(int processId, int defectUniId, int[] partIds);
    }
}
