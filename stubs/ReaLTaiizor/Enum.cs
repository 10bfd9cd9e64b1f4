// Stand-in replacement for the ReaLTaiizor UI control library: the Poison styles SelriRen names.
namespace ReaLTaiizor.Enum.Poison
{
    public enum ColorStyle
    {
        Blue
    }

    public enum ThemeStyle
    {
        Dark
    }
}
