/*
 * Pairs an API EditCutPoint with a double position. The constructor sets both, and both can be
 * replaced later through properties that read and write the two private fields directly.
 */
using Telnezo.Api.Model;

namespace Telnezo.Common.Model
{
    public class EditCutPointProportionalPosition
    {
        private double position;

        private EditCutPoint editCutPoint;
        public Telnezo.Api.Model.EditCutPoint OriginalEditCutPoint
        {
            get { return editCutPoint; }
            set { editCutPoint = value; }
        }
        public double ProportionalPosition
        {
            get { return position; }
            set { position = value; }
        }

        public EditCutPointProportionalPosition(EditCutPoint ecp, double proportionalPosition)
        {
            editCutPoint = ecp;
            position = proportionalPosition;
        }

    }
}
