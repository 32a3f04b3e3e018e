namespace PininRodizo
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (PininRodizoGame game = new PininRodizoGame())
            {
                game.Run();
            }
        }
    }
#endif
}
