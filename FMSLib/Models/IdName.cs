namespace FMSLib.Models
{
    /// <summary>
    /// One row of the vessel list.
    /// </summary>
    public class IdName
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
