/*
 * Holds the editor menu item names and the preference key used for syncing data from Google
 * Sheets, along with the main spreadsheet ID. UpdateData is the entry point, and it can take an
 * optional list of tab names to update.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using I2.Loc;
using Core;

public static class GoogleSheets {
  public const string autoUpdateStartMenuItemName = "Google Sheets Data/Auto Update Combat Data at Game Start";
  public const string autoUpdateCombatMenuItemName = "Google Sheets Data/Auto Update Combat Data Before Battle";
  public const string uploadToServerMenuItemName = "Google Sheets Data/Upload Data to Server When Updating";
  public const string spreadsheetDataPref = "GoogleSheetsSpreadsheetData";

  public static string mainSpreadsheetId = "YOUR_SPREADSHEET_ID";

  public static void UpdateData(List<string> specificTabs = null) {

  }
}
