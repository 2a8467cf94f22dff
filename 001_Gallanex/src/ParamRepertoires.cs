namespace Gallanex
{
    /// <summary>
    /// A folder parameter of a Windows user.
    /// </summary>
    public class ParamRepertoires
    {
        public long Id { get; set; }
        public string WinUser { get; set; }
        public string Param { get; set; }
        public string Value { get; set; }
    }
}
