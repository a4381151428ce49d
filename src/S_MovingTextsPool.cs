using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

/// <summary>
/// MonoBehaviour que controla el pool de textos que se mueven cuando se mata un minion.
/// </summary>
public class S_MovingTextsPool : MonoBehaviour
{
    private const int poolSize = 10;

    private GameObject textPrefab;
    private GameObject parentCanvas;

    private FastPool fastPool;

    private GameObject[] textClones = new GameObject[poolSize];

    private WaitForSeconds shortWait = new WaitForSeconds(0.1f);

    private void Start()
    {
        parentCanvas = transform.FindChild("TextCanvas").gameObject;

        textPrefab = Resources.Load("Prefabs/Shichibukai/Common/MovingText") 
            as GameObject;

        fastPool = FastPoolManager.GetPool(textPrefab, true);

        CreateObjects();
    }

    /// <summary>
    /// Método que mueve el texto que se crea cuando el usuario derrota al minion.
    /// </summary>
    /// <param name="_textValue"></param>
    /// <param name="_startPosition"></param>
    /// <param name="_endPosition"></param>
    /// <param name="_size"></param>
    /// <param name="_seconds"></param>
    /// <param name="_color"></param>
    public void MoveText(string _textValue, Vector3 _startPosition, Vector3 _endPosition, int _size, float _seconds, Color32 _color)
    {
        GameObject textGO = fastPool.FastInstantiate(parentCanvas.transform);

        Text text = textGO.GetComponent<Text>();

        text.text = _textValue;
        text.fontSize = _size;
        text.color = _color;
        text.transform.localPosition = _startPosition;
        text.CrossFadeAlpha(1, 0, false);

        textGO.transform.DOLocalMove(_endPosition, _seconds).SetEase(Ease.OutCubic).OnComplete(
        delegate ()
        {
            DestroyObject(textGO);
        });
    }

    /// <summary>
    /// Método que crea e instancia los objetos del pool.
    /// </summary>
    public void CreateObjects()
    {
        for (int i = 0; i < poolSize; i++)
        {
            textClones[i] = fastPool.FastInstantiate(parentCanvas.transform);
            textClones[i].transform.position = new Vector3(-2000, 0, 0);
        }
    }

    /// <summary>
    /// Método que destruye los objetos del pool.
    /// </summary>
    public void DestroyObjects()
    {
        for (int i = 0; i < poolSize; i++)
        {
            FastPoolManager.GetPool(textPrefab, true).FastDestroy(textClones[i]);
        }
    }

    public void DestroyObject(GameObject _go)
    {
        FastPoolManager.GetPool(textPrefab, true).FastDestroy(_go);
    }
}
