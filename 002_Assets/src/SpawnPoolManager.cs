/*
 * Singleton exposing two spawn pools, CardPool and LeaderboardPool.
 */
using DorlaVia.Utils;
using PathologicalGames;

public class SpawnPoolManager : Singleton<SpawnPoolManager>
{
  public SpawnPool CardPool;
  public SpawnPool LeaderboardPool;
}
