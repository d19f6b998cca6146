using UnityEngine;

/// <summary>
/// Store details of a cup; isProduct is false for the free cup.
/// </summary>
public class CupProductDetails : ScriptableObject
{
    public bool isProduct;
}
