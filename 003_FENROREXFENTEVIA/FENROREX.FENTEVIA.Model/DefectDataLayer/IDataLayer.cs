using System;
using System.Collections.Generic;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using FENROREX.Toolkit.Rx;

namespace FENROREX.FENTEVIA.Model.DefectDataLayer
{
    /// <summary>
    /// The defects and fix-it steps of the catalogue that the cache folder holds.
    /// </summary>
    public interface IDataLayer
    {
        /// <summary>The defects of the process that have a text in the language.</summary>
        IEnumerable<IDefect> GetDefects(int processId, int lcid);

        /// <summary>The defect in the language, again after every reload; nothing while it has no text in it.</summary>
        IObservable<IDefect> GetDefect(int defectId, int lcid);

        /// <summary>The same defect in another language, or the defect as it is when it has no text in that language.</summary>
        IObservable<IDefect> TranslateDefect(IDefect defect, int lcid);

        /// <summary>The defect's steps in the language by StepOrder; the collection follows a reload.</summary>
        IReadOnlyReactiveCollection<IFixItStep> GetFixItSteps(int defectId, int lcid);
    }
}
