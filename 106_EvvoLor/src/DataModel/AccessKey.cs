namespace EvvoLor.DataModel
{
    /// <summary>A key that shares one object (its parent) with other users.</summary>
    [MelsanorDataModel("accessKey")]
    public class AccessKey : MelsanorObject, IMelsanorChildObject
    {
        public Parent parent { get; set; }
    }
}
