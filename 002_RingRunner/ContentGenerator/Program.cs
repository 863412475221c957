namespace RingRunner.ContentGenerator
{
    /// <summary>
    /// Writes the placeholder content into the folder given as the only argument (the program's
    /// Content folder).
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            Assets.WriteAll(args[0]);
        }
    }
}
