public static class Program
{
    public static int Main(string[] args)
    {
        Host.Setup();
        return 0;
    }
}
