namespace PixelatedHoverboardShooter
{
    static class Program
    {
       
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Disposing the game at the end of the using block releases its graphics resources
            // once Run returns.
            using (var game = new HoverboardGame())
            {
                game.Run();
            }
        }
    }
}
