/*
 * Wraps the database value stored under dbKey in prefix and suffix text.
 */
using System;
using GarviRio;

namespace GarviRio {
  public class GameDatabaseValue : UnityEngine.MonoBehaviour {

    public string dbKey;
    public string valuePrefix;
    public string valueSuffix;

    public string GetValue() {

      String value = GameDatabase.Instance.GetValue( dbKey );
      // A null value stays null instead of becoming bare prefix plus suffix.
      if( value == null ) return null;
      return valuePrefix + value + valueSuffix;
    }

  }
}
