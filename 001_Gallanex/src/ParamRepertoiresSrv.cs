/*
 * Returns a default directory-parameter record for any user and key, with Id -1 and an empty
 * Value, without reading any store.
 */
using System;

namespace Gallanex
{
    public class ParamRepertoiresSrv
    {
        public ParamRepertoires ChargerParamRepertoiresByKeys(string winUser, string param)
        {
            ParamRepertoires res = new ParamRepertoires() { Id = -1, WinUser = winUser, Param = param, Value = "" };
            try
            {
                return res;
            }
            catch (Exception ex)
            {
                throw new Exception(SecurityAes.nEYuiU46dk(16772) + ex.Message);
            }
        }
    }
}
