/*
 * Asset holding two integers, creatable from the editor's asset menu.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "QuestionMarkData", menuName = "Scriptable Objects/QuestionMarkData")]
public class QuestionMarkData : ScriptableObject
{
    public int Tmpcercle;
    public int Tmpcaseindex;
}
