namespace Drive.Presenters.Controls.Interfaces
{
    public interface IRoutePlannerPanelPresenter
    {
    }
}
