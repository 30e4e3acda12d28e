/*
 * Tracks one player's remaining arrows and scores. The total is the score banked from earlier
 * rounds plus the current round's score.
 */
using UnityEngine;

public class TargetRangePlayer
{
	public int numArrows { get; private set; }
	public int roundScore { get; private set; }
	private int initialNumArrows;
	private int previousTotalScore;
	private int index;

	public TargetRangePlayer(int index, int initialNumArrows)
	{
		this.index = index;
		this.initialNumArrows = initialNumArrows;
		ResetAll(initialNumArrows);
	}

	public int GetTotalScore()
	{
		return previousTotalScore + roundScore;
	}

	public void OnShoot()
	{
		numArrows--;

		// Dropping below zero is only logged; the count has already been decremented.
		if (numArrows < 0)
			Debug.LogError("Player " + index + ": less than 0 arrows: " + numArrows);	
	}

	public void ResetAll(int initialNumArrows)
	{
		previousTotalScore = 0;
		roundScore = 0;
		this.initialNumArrows = initialNumArrows;
		numArrows = initialNumArrows;
	}

	public void ResetRound()
	{
		numArrows = initialNumArrows;
		// Banks the finished round: with 12 banked and a round score of 7, the total stays 19 and
		// the new round starts from 0.
		previousTotalScore += roundScore;
		roundScore = 0;
	}

	public void SetRoundScore(int score)
	{
		roundScore = score;
	}
}
