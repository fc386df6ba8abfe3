/*
 * Keeps one account object alive across scene loads and, when a database instance exists, seeds
 * TotalCoins with 0 through SetValueIfKeyUnique.
 */
using GarviRio;

namespace GarviRio
{
  public class GameAccount : UnityEngine.MonoBehaviour
  {
    private static GameAccount _instance;

    public static GameAccount Instance
    {
      get
      {
        return _instance;
      }
    }

    protected void Awake()
    {
      if (_instance != null)
      {
        // Later duplicates destroy themselves, so the first instance stays registered.
        DestroyImmediate(this.gameObject);
      }
      else
      {
        _instance = this;
        DontDestroyOnLoad(this.gameObject);
      }
    }

    protected void Start()
    {
      if (GameDatabase.Instance != null)
      {
        GameDatabase.Instance.SetValueIfKeyUnique("TotalCoins", 0);
      }
    }
  }
}
