/*
 * Serializable holder of one match outcome, with every field set once by the constructor from the
 * values passed in.
 */
using System;

[Serializable]
public class MatchResults
{
    public int OrigOwnPts;
    public int OrigOppPts;
    public int PtsDiff;
    public int WinnerP;
    public int LoserP;
    public bool Won;

    public MatchResults(int origOwnPts, int origOppPts, int ptsDiff, bool won, int winnerP, int loserP)
    {
        OrigOwnPts = origOwnPts;
        OrigOppPts = origOppPts;
        PtsDiff = ptsDiff;
        Won = won;
        WinnerP = winnerP;
        LoserP = loserP;
    }
}
