/*
 * Serializable component holding one player's name, scores, distance, sticker type, id and rank.
 */
using System;
using Firebase;
using Firebase.Database;
using UnityEngine;

[Serializable]
public class User : MonoBehaviour{
    public string PlayerName;
    public string Score;
    public float Distance;
    public string StickerType;
    public string Uid;
    public string competitiveScore;

	public int rank;
}
