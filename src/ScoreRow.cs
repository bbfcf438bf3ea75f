/*
 * Holds one leaderboard row. The setters only store values and mark the row dirty, and Update
 * writes the rank, name, score and highlight colour to the three text meshes once per change, on
 * the next frame.
 */
using UnityEngine;

public class ScoreRow : MonoBehaviour {

    [SerializeField]   
    tk2dTextMesh ID;
    [SerializeField]   
    tk2dTextMesh scoreName;
    [SerializeField]   
    tk2dTextMesh score;
    bool 	dirty;
    string playerName;
    int 	rank;
    int 	scoreAmt;

    bool	highlight;

    public void SetRow(int rank, string name, int score){
        
        playerName = name;
        scoreAmt = score;
        this.rank = rank;
        dirty = true;

    }

    /// <summary>
    /// This overload keeps the previously stored score.
    /// </summary>
    public void SetRow(int rank, string name){
        playerName = name;
        this.rank = rank;
        dirty = true;

    }

    public void Highlight(){
        highlight = true;
        dirty = true;
    }

    public void RemoveHighlight(){
        highlight = false;
        dirty = true;
    }

    public void Update () {
        if (dirty){
            // Colours are rewritten on every refresh, so removing a highlight turns the row back
            // to white.
            if (highlight){
               ID.color = Color.yellow;
                scoreName.color = Color.yellow;
                score.color = Color.yellow;
            }else{
                  ID.color = Color.white;
                scoreName.color = Color.white;
                score.color = Color.white;
            }
		    ID.text = rank.ToString();
            scoreName.text = playerName;
            score.text = scoreAmt.ToString();

            dirty = false;
        }
	}

	public void Restart(){
		// Clearing dirty keeps pending values from being redrawn over the blanked text; the stored
		// fields themselves are kept.
		dirty = false;
		scoreName.text = string.Empty;
		score.text = string.Empty;
		ID.text = string.Empty;
		
		ID.color = Color.white;
        scoreName.color = Color.white;
        score.color = Color.white;
	}	
}
