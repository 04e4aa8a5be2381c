/*
 * Script block output update modes, with the two members mapped to 0 and 15.
 */
namespace DownloadTool
{
    public enum eScriptBlockOutputsUpdateMode
    {
        Allways = 0,
        On_explicit_Ax_write = 15,
    }
}
