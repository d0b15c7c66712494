/*
 * A styled span given by its first position and range, with its extended style.
 */
namespace ElneTo
{    
    public interface IRun
    {
        IExtFontStyles GetExtStyle();
        int GetFirstPosition();
        int GetRange();
    }
}
