/*
 * Declares the JsonUtility-serializable request and response shapes with the Editor prefix:
 * loading a player by guid, creating an account with a name, settings and tutorial id, and
 * verifying a purchase by identifier. Create responses carry an alreadyExists flag and a name
 * error token, with the same fields as the Android create response.
 */
using System;

using UnityEngine;

namespace PRIDALIN.ArenaStars
{
  [Serializable]
  public class EditorLoadPlayerRequest : BaseServerRequest
  {
    public string guid;
  }

  [Serializable]
  public class EditorLoadPlayerResponse : BaseServerResponse
  {
    public bool notFound;
    public PlayerClientData playerData;
  }

  [Serializable]
  public class EditorCreateAccountRequest : BaseServerRequest
  {
    public string guid;
    public string name;
    public ArenaStarPlayerSettings settings;

    public long tutorialId;
  }

  [Serializable]
  public class EditorCreateAccountResponse : BaseServerResponse
  {
    public bool alreadyExists;
    public PlayerClientData playerData;
    public string guid;
    public string nameErrorToken;
  }

  [Serializable]
  public class EditorVerifyPurchaseRequest : AuthenticatedServerRequest
  {
    public string identifier;
  }

  [Serializable]
  public class EditorVerifyPurchaseResponse : BaseServerResponse
  {
    public PurchaseResult purchaseResult;
  }
}
