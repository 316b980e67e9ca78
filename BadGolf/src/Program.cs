namespace BadGolf
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (BadGolf game = new BadGolf())
            {
                game.Run();
            }
        }
    }
#endif
}
