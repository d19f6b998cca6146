using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Row of CupCell cells, one per cup the player owns (or per cup), the current cup shown equipped.
/// </summary>
public class CupSelectionWidget : SpillzBaseBehaviour, CupCell.IDelegate
{
    public interface IDelegate
    {
        void CupSelectionChanged();
    }

    [SerializeField] private CupCell m_cellPrefab;
    [SerializeField] private Transform m_cellRoot;

    private readonly List<CupCell> m_cells = new List<CupCell>();
    private IDelegate m_delegate;
    private bool m_isAR;
    private bool m_showAllCups;

    public void Initialise(bool isAR, bool showAllCups, IDelegate del)
    {
        m_isAR = isAR;
        m_showAllCups = showAllCups;
        m_delegate = del;
        ShowCells();
    }

    public int GetActiveCupIndex()
    {
        return LevelManager.Instance.GetCurrentCupIndex();
    }

    public void CupPurchased()
    {
        ShowCells();
        if (m_delegate != null)
        {
            m_delegate.CupSelectionChanged();
        }
    }

    private void ShowCells()
    {
        foreach (CupCell cell in m_cells)
        {
            Destroy(cell.gameObject);
        }
        m_cells.Clear();

        Cup[] cups = LevelManager.Instance.GetCups();
        Cup current = LevelManager.Instance.GetCurrentCup();
        for (int i = 0; i < cups.Length; ++i)
        {
            if (m_showAllCups || InventoryItemManager.Instance.HasItem(cups[i].Identifier))
            {
                CupCell cell = Instantiate(m_cellPrefab, m_cellRoot);
                cell.Configure(this, cups[i], i, current != null && cups[i].Identifier == current.Identifier, m_isAR);
                m_cells.Add(cell);
            }
        }
    }
}
