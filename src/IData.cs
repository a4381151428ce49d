/*
 * Two parameterless void methods; storage format and location are left to implementers.
 */
using UnityEngine;

public interface IData
{
    void SaveData();
    void LoadData();
}
