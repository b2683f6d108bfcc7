namespace Zenveza
{
    public partial class App
    {
    }
}
