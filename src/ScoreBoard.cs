/*
 * Fills the five leaderboard rows and shows the player's score, previous best, rank and new-best
 * marker. Rows are addressed by 1-based rank, so rank r uses scoreRows[r - 1], and Restart blanks
 * all of it.
 */
using UnityEngine;

public class ScoreBoard : MonoBehaviour {

    [SerializeField]
    ScoreRow[] scoreRows;

  [SerializeField]
    tk2dTextMesh playerScore;
    [SerializeField]
    tk2dTextMesh playerRankText;


    [SerializeField]
    tk2dTextMesh prevHighScore;
    [SerializeField]
    tk2dTextMesh isHighScore;


    public void SetScoreRow(int rank, string name, int score){
        // Ranks outside 1 to 5 are ignored, so a counted rank such as 12 leaves the rows
        // untouched.
        if (rank > 5 || rank < 1){ return;}
        ScoreRow scoreRow = scoreRows[rank - 1];
        scoreRow.SetRow(rank, name, score);
        
    }
    
    public void HighlightRow(int rank){
      	// There is no range check here, so rank must lie between 1 and scoreRows.Length.
      	ScoreRow scoreRow = scoreRows[rank - 1];
        scoreRow.Highlight();
    }

    public void RemoveHighlight(int rank){
      	ScoreRow scoreRow = scoreRows[rank - 1];
        scoreRow.RemoveHighlight();
    }
    

    public void SetPlayerScore(int score){
        playerScore.text = score.ToString();
    }

    public void SetPlayerPrevHighScore(int highScore, bool newHighScore){
   prevHighScore.text = highScore.ToString();
   	
		// The new-best marker is only switched on here; Restart switches it off again.
		if (newHighScore){
			isHighScore.gameObject.SetActive(true);
				
		 }
	 }

    public void SetPlayerRank(int rank){
        // -1 means no rank is known, and it shows as blank.
        if (rank == -1){
            playerRankText.text = string.Empty;
      	}else{
            playerRankText.text = rank.ToString();
  		}
    }

	public void Restart(){
		
		for (int x = 0 ; x < scoreRows.Length ; x ++){
            ScoreRow scoreRow = scoreRows[x];
        	scoreRow.Restart();
		}

		playerRankText.text = string.Empty;
		isHighScore.gameObject.SetActive(false);
		prevHighScore.text = string.Empty;
	}
}
