/*
 * Drives one cup entry in a cup selection list. It sets locked, equipped or available visuals,
 * names regular cups, and builds a frozen display copy of the cup with its ball spawners filled.
 * Configure must run first, because it creates the cup instance that MakeCupFall and GetSpawner
 * rely on. A successful purchase is reported through the IDelegate.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Evrario.Market;

public class CupCell : SpillzBaseBehaviour
{
    const int NUM_BALLS_PER_CUP_IN_FRONTEND = 20;

    [SerializeField] private GameObject m_equipButtonObject;
    [SerializeField] private GameObject m_equippedObject;
    [SerializeField] private GameObject m_lockedObject;
    [SerializeField] private GameObject m_cupRootAR;
    [SerializeField] private TextMeshProUGUI m_nameText;
    [SerializeField] private Transform m_instantiatedCupRoot;
    [SerializeField] private Animator m_anim;



    bool m_selected = false;
    BallSpawner m_spawner;


    private IDelegate m_delegate;

    public interface IDelegate
    {
        void CupPurchased();
    }

    Cup m_cupPrefab;
    GameObject m_cupInstance;

    /// <summary>
    /// The visual state is chosen in order: purchase first, then equipped when isActive, otherwise
    /// available. Only non-product cups get their name text replaced here.
    /// </summary>
    public void Configure(IDelegate myDel, Cup cup, int cupIndex, bool isActive, bool isAR)
    {
        m_cupPrefab = cup;
        m_delegate = myDel;
        m_selected = isActive;

        var needsPurchase = NeedsPurchase();
        if (needsPurchase)
        {
            SetPurchaseAvailable();
        }
        else if (isActive)
        {
            SetEquipped();
        }
        else
        {
            SetEquipAvailable();
        }

        if (m_cupRootAR)
        {
            m_cupRootAR.SetActive(isAR);
        }

        var cupDetails = cup.GetCupProductDetails();
        if (m_nameText && cupDetails)
        {
            if (!cupDetails.isProduct)
            {
                m_nameText.SetText(Core.Localisation.TextManager.Get("CupProduct.Regular"));
            }
        }

        CupProductDetails cupProduct = m_cupPrefab.GetCupProductDetails();
        // The null check on the instance means configuring again reuses the existing display cup
        // rather than creating a second one.
        if (cupProduct != null && m_cupInstance == null)
        {
            m_cupInstance = Instantiate(m_cupPrefab.gameObject, m_instantiatedCupRoot);

            m_cupInstance.transform.localPosition = Vector3.zero;

            var rigidBody = m_cupInstance.GetComponent<Rigidbody2D>();
            if (rigidBody != null)
            {
                // Kinematic keeps the display cup from falling under physics until MakeCupFall
                // releases it.
                rigidBody.isKinematic = true;
            }

            var spawners = m_instantiatedCupRoot.GetComponentsInChildren<BallSpawner>();
            foreach (var spawner in spawners)
            {
                spawner.SetNumBalls(NUM_BALLS_PER_CUP_IN_FRONTEND);
            }

            // Only the first spawner found under the root is kept for GetSpawner. When no spawner
            // is found, the field keeps its previous value.
            if (spawners.Length >= 1)
            {
                m_spawner = spawners[0];
            }
        }


    }

    private bool NeedsPurchase()
    {
        if (m_cupPrefab.GetProduct() >= 0)
        {
        }
        return false;
    }

    /// <summary>
    /// Turning kinematic off lets physics drop the cup. This needs the instance and a Rigidbody2D
    /// on it, and it also hides the equipped marker.
    /// </summary>
    public void MakeCupFall()
    {
        var rigidBody = m_cupInstance.GetComponent<Rigidbody2D>();
        rigidBody.isKinematic = false;
        m_equippedObject.SetActive(false);
    }

    public void PlayAnim(string anim)
    {
        if (m_anim && !string.IsNullOrEmpty(anim))
        {
            m_anim.Play(anim);
        }
    }

    public bool GetActive()
    {
        return m_selected;
    }

    private void SetEquipped()
    {
        // Marks the cell as selected, so GetActive reports true from then on.
        m_selected = true;
        if (m_lockedObject)
            m_lockedObject.SetActive(false);

        m_equippedObject.SetActive(true);
    }

    private void SetEquipAvailable()
    {
        m_equippedObject.SetActive(false);

        if (m_lockedObject)
            m_lockedObject.SetActive(false);
    }

    private void SetPurchaseAvailable()
    {
        if (m_lockedObject)
            m_lockedObject.SetActive(true);

        m_equippedObject.SetActive(false);
    }

    public void OnPurchasePressed()
    {
        if (NeedsPurchase())
        {
        }
    }

    /// <summary>
    /// Only a succeeded result notifies the delegate. Every other result is ignored.
    /// </summary>
    void ProductPurchased(ProductManager.PurchaseResult result)
    {
        if (result == ProductManager.PurchaseResult.Succeeded)
        {
            m_delegate.CupPurchased();
        }
    }

    public BallSpawner GetSpawner()
    {
        return m_spawner;
    }
}
