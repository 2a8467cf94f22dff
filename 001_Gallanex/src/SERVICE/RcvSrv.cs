namespace Gallanex.SERVICE
{
    /// <summary>
    /// Named by FrmArchive (using static); none of its members is used.
    /// </summary>
    public static class RcvSrv
    {
    }
}
