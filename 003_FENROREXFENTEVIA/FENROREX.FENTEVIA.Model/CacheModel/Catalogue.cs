using System.Collections.Generic;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using FENROREX.FENTEVIA.Model.Job.Users;
using FENROREX.Toolkit.Wpf.Localization;

namespace FENROREX.FENTEVIA.Model.CacheModel
{
    /// <summary>
    /// The line's catalogue as the server sends it (GET catalogue) and as the cache folder keeps it
    /// (catalogue.json). An empty catalogue stands for an empty cache folder.
    /// </summary>
    public class Catalogue
    {
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public int LineId { get; set; }
        public string LineName { get; set; }
        public List<CatalogueLanguage> Languages { get; set; } = new List<CatalogueLanguage>();
        public List<CatalogueProcess> Processes { get; set; } = new List<CatalogueProcess>();
        public List<CatalogueDefect> Defects { get; set; } = new List<CatalogueDefect>();
        public List<CatalogueFixItStep> FixItSteps { get; set; } = new List<CatalogueFixItStep>();
        public List<CatalogueSopMessage> SopMessages { get; set; } = new List<CatalogueSopMessage>();
        public List<CatalogueUser> Users { get; set; } = new List<CatalogueUser>();
        public List<CatalogueContainer> Containers { get; set; } = new List<CatalogueContainer>();
    }

    public class CatalogueLanguage : ILanguageData
    {
        public int Lcid { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public bool IsRightToLeftOriented { get; set; }
        public bool IsDefault { get; set; }
    }

    public class CatalogueProcess
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<int> PartIds { get; set; } = new List<int>();
    }

    /// <summary>
    /// One defect of the line: UniId is the standard defect it stands for, Id the line's record;
    /// the texts come once per content language.
    /// </summary>
    public class CatalogueDefect
    {
        public int Id { get; set; }
        public int UniId { get; set; }
        public int ProcessId { get; set; }
        public List<int> PartIds { get; set; } = new List<int>();
        /// <summary>0 Undefined, 1 Critical, 2 Major, 3 Minor.</summary>
        public int Classification { get; set; }
        /// <summary>Image file names (images/{name}) with the part each shows; the icon is flagged.</summary>
        public List<CatalogueImage> Images { get; set; } = new List<CatalogueImage>();
        /// <summary>Image file name of the animation, or null.</summary>
        public string Animation { get; set; }
        public List<CatalogueDefectText> Texts { get; set; } = new List<CatalogueDefectText>();
    }

    public class CatalogueImage
    {
        public string Name { get; set; }
        public int PartId { get; set; }
        public bool IsIcon { get; set; }
    }

    public class CatalogueDefectText
    {
        public int Lcid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Detection { get; set; }
        public string Effect { get; set; }
        public string Cause { get; set; }
        public string Prevention { get; set; }
        public List<string> Tags { get; set; } = new List<string>();
        public string CustomerName { get; set; }
        public string DefectNumber { get; set; }
        public string Category { get; set; }
    }

    /// <summary>StepOrder 0 is the new-solution step.</summary>
    public class CatalogueFixItStep : IFixItStep
    {
        public int FixStepId { get; set; }
        public int DefectId { get; set; }
        public int Lcid { get; set; }
        public int StepOrder { get; set; }
        public string Text { get; set; }
    }

    public class CatalogueSopMessage : ISopMessage
    {
        public int Classification { get; set; }
        public int Lcid { get; set; }
        public string MessageText { get; set; }
    }

    /// <summary>Level comes as a PrivelegesLevel name (Administrator, Supervisor, Operator, Service).</summary>
    public class CatalogueUser : IUser
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public PrivelegesLevel Level { get; set; }
        public string Pin { get; set; }
    }

    public class CatalogueContainer
    {
        public int Id { get; set; }
        public int ProcessId { get; set; }
        public string JobNumber { get; set; }
        public string Name { get; set; }
    }
}
