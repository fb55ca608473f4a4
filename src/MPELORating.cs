using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Elo rating of a match: each player's new rating from the ratings of the players they met.
/// Expected score against an opponent is 1 / (1 + 10^((theirs - mine) / 400)); the rating moves by
/// K times (actual - expected), K shared between the opponents, and doubled for a provisional rating.
/// </summary>
public class MPELORating
{
    private const float K_FACTOR = 32.0f;
    private const float PROVISIONAL_K_MULTIPLIER = 2.0f;

    public List<MPELOMatchPlayer> Matchup { get; private set; }

    public MPELORating(int numPlayers)
    {
        Matchup = new List<MPELOMatchPlayer>(numPlayers);
    }

    private static float ExpectedScore(float rating, float opponentRating)
    {
        return 1.0f / (1.0f + Mathf.Pow(10.0f, (opponentRating - rating) / 400.0f));
    }

    public void CalculateNewRatingForPlayer(MPELOMatchPlayer player)
    {
        // With fewer than two players in Matchup, Rating is left unchanged.
        int numOpponents = Matchup.Count - 1;
        if (numOpponents <= 0)
        {
            return;
        }

        // K is shared across opponents: 32 in a two-player match, and 32/3 ≈ 10.7 per opponent
        // with three opponents.
        float k = K_FACTOR / numOpponents;
        if (player.Provisional)
        {
            k *= PROVISIONAL_K_MULTIPLIER;
        }

        float change = 0.0f;
        foreach (MPELOMatchPlayer opponent in Matchup)
        {
            if (opponent == player)
            {
                continue;
            }

            // Both winning or both losing counts as a draw. Equal ratings and a win give 32 × (1 −
            // 0.5) = +16.
            float actual = (player.Won == opponent.Won) ? 0.5f : (player.Won ? 1.0f : 0.0f);
            change += k * (actual - ExpectedScore(player.StartRating, opponent.StartRating));
        }

        player.Rating = player.StartRating + change;
    }
}
