namespace FENROREX.FENTEVIA.Model.Domain.Interfaces
{
    /// <summary>
    /// One step of a defect's fix-it instructions; StepOrder 0 is the new-solution step.
    /// </summary>
    public interface IFixItStep
    {
        int FixStepId { get; }

        int DefectId { get; }

        int Lcid { get; }

        int StepOrder { get; }

        string Text { get; }
    }
}
