/*
 * Ends the exploding-circle effect. deactive either removes it at once, or stops its particles,
 * hides the circle, fires the Close animation and destroys it 0.3 seconds later.
 */
using UnityEngine;

public class ExploringCircleScript : MonoBehaviour
{
    private Animator anim;
    public GameObject border;
    private readonly int close = Animator.StringToHash("Close");

    private SpriteRenderer circleSpriteRendrer;
    public ParticleSystem particle;

    // Start is called before the first frame update
    private void Start()
    {
        anim = GetComponent<Animator>();
        circleSpriteRendrer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void deactive(bool decreaseSize)
    {
        if (decreaseSize == false)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
        else
        {
            particle.Stop();
            // Fully transparent hides the circle while Close plays. This path uses anim and the
            // renderer, which exist only after Start has run.
            circleSpriteRendrer.color = new Color(0f, 0f, 0f, 0f);
            anim.SetTrigger(close);
            Destroy(gameObject, 0.3f);
        }
    }
}
