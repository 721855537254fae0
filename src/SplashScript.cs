/*
 * Splash sequence: fades in the Logo sprite, then springs the Label back from 600 units to the
 * right. After WaitTime seconds it starts an additive load of EntrySceneName, and when that load
 * finishes it fades out every sprite and destroys the root object.
 */
using UnityEngine;

[RequireComponent(typeof(AsyncLoader))]
public class SplashScript : MonoBehaviour
{
    Transform logo;
	Transform label;
	Vector3 originPosLogo;
	Vector3 originPosLabel;
	float startTime;
    AsyncLoader loader;
    public string EntrySceneName = null;

    public float WaitTime = 2.5f;
    public float HideTime = 1;

    // Use this for initialization
    void Start()
    {
        logo = transform.Find("Logo");
		label = transform.Find("Label");
		
		Vector3 pos = originPosLogo = logo.localPosition;
		pos = originPosLabel = label.localPosition;
		
		// The label starts offset, and the tween returns it to originPosLabel.
		pos.x += 600;
		label.localPosition = pos;
		
		
		UISprite sprite = logo.GetComponent<UISprite>();
		sprite.alpha = 0f;
        Go.to(sprite, 1f, new GoTweenConfig().floatProp("alpha", 1f)
            .onComplete((c) =>{
				Go.to(label, .5f, new GoTweenConfig().localPosition(originPosLabel, false)
                .setEaseType(GoEaseType.ElasticOut));
			}));

        loader = GetComponent<AsyncLoader>();
        startTime = Time.realtimeSinceStartup;
        enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        
        if(Time.realtimeSinceStartup - startTime >= WaitTime)
        {
            loader.AsyncLoadLevelAdditive(EntrySceneName);
            // Pushing WaitTime out of reach makes the load start only once.
            WaitTime = int.MaxValue;
        }else if(loader.async != null && loader.async.isDone)
        {
            // Disabling first keeps the fade from being started again; each sprite's fade ends by
            // destroying the same root object.
            enabled = false;
            UISprite[] sprites = transform.GetComponentsInChildren<UISprite>();
            foreach(UISprite sprite in sprites)
            {
                Go.to(sprite, HideTime, new GoTweenConfig().floatProp("alpha", 0f)
                    .onComplete( (c) => Destroy(gameObject.transform.root.gameObject)));
            }
            
        }
    }
}
