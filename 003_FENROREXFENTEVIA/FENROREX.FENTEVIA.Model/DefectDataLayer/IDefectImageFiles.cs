using System.Collections.Generic;
using FantasyNet;

namespace FENROREX.FENTEVIA.Model.DefectDataLayer
{
    /// <summary>
    /// The cache-folder files of a defect's icon and images that the image providers decode.
    /// </summary>
    public interface IDefectImageFiles
    {
        /// <summary>The icon of the defect of the process that shows one of the parts.</summary>
        IOption<string> GetIconFile(int processId, int defectUniId, int[] partIds);

        /// <summary>The images of the defect of the process that show one of the parts, the icon among them.</summary>
        IEnumerable<string> GetImageFiles(int defectUniId, int processId, int[] partIds);
    }
}
