using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using I2.Loc;
using Newtonsoft.Json;
using System;
using Core;

// for serializing JSON that we read in
[Serializable]
public class GoogleSheetsSpreadsheetData {
  public string title;
  public string spreadsheetId;
  public List<string> tabNames;
}
