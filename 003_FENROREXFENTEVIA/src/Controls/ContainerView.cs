/*
 * Plain data holder: a container name plus one PartView per section, from the finish down to the
 * base.
 */
namespace FENROREX.FENTEVIA.Controls
{
    public class ContainerView
    {
        public string ContainerName { get; set; }

        public PartView FinishPart { get; set; }

        public PartView NeckPart { get; set; }

        public PartView ShoulderPart { get; set; }

        public PartView BodyPart { get; set; }

        public PartView HeelPart { get; set; }

        public PartView BasePart { get; set; }
    }
}
