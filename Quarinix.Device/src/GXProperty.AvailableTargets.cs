namespace Quarinix.Device
{
    public partial class GXProperty
    {
        /// <summary>
        /// What a control bound to a property shows of it or does with it (GXDataIOSource.Action).
        /// </summary>
        public enum AvailableTargets
        {
            Name,
            Comment,
            ExpertName,
            Expert3,
            Expert4,
            Expert5,
            Value,
            Minimum,
            Maximum,
            Step,
            Read,
            Write,
            Actions,
            Client,
            All
        }
    }
}
