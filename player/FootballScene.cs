namespace Player
{
    // The Football location scene.
    public static class FootballScene
    {
        public static void Build()
        {
            Location.Build<FootballScreen>("football");
        }
    }
}
