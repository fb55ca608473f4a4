/// <summary>
/// One player's side of a finished multiplayer match, for the Elo rating: their rating going in,
/// whether they won, and (after MPELORating.CalculateNewRatingForPlayer) their new rating.
/// </summary>
public class MPELOMatchPlayer
{
    public string Name { get; private set; }
    public float StartRating { get; private set; }
    public float Rating { get; set; }
    public bool Won { get; private set; }
    public bool Provisional { get; set; }

    public MPELOMatchPlayer(string name, float rating, bool won)
    {
        Name = name;
        StartRating = rating;
        // Rating starts at StartRating. Expected scores always use StartRating, so the order in
        // which players are updated doesn't matter.
        Rating = rating;
        Won = won;
    }
}
