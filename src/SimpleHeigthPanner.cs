/*
 * Every timerMax seconds, picks a new random height offset and eases toward the parent's height
 * plus that offset.
 */
using UnityEngine;

public class SimpleHeigthPanner : MonoBehaviour 
{
  private float timer;
  [SerializeField] private float timerMax = 8;
  [SerializeField] private float HeigthOffsetRandomization = 4;

  private float newHeigth ;
  private float rnd;
	
	// Update is called once per frame
	void Update () 
  {
    timer += Time.deltaTime;

    if (timer>=timerMax)
    {
      timer = 0;
      var candidate = 0;

      for (int i = 0; i < 10; i++)
      {
        // The integer Range gives -3 to 2, and up to ten draws try to differ from the last pick.
        candidate = UnityEngine.Random.Range(-3,3);
        if (candidate != rnd)
        { 
          break;
        }
      }

      rnd = candidate;
      // This reduces to rnd times HeigthOffsetRandomization: 2 and 4 give 8.
      newHeigth = (rnd + 1) * HeigthOffsetRandomization;
      newHeigth -= (1 * HeigthOffsetRandomization );
    }

    var currPos = gameObject.transform.position;
    var lerpHeigth = Mathf.Lerp(currPos.y , transform.parent.transform.position.y + newHeigth , Time.deltaTime);

    gameObject.transform.position = new Vector3(currPos.x , lerpHeigth , currPos.z);
	}
}
