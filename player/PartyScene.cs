namespace Player
{
    // The Party location scene.
    public static class PartyScene
    {
        public static void Build()
        {
            Location.Build<PartyScreen>("party");
        }
    }
}
