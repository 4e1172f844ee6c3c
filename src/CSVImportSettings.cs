/*
 * Holds inspector-set CSV import options: the source text asset, the index of the value column and
 * the number of leading lines to skip. These match the arguments of CSVReader.LoadData.
 */
using UnityEngine;

[System.Serializable]
public class CSVImportSettings
{
    [SerializeField]
    private TextAsset textFile;

    [SerializeField]
    private int colunmIndex;

    [SerializeField]
    private int linesToSkip;

    public TextAsset TextFile
    {
        get
        {
            return textFile;
        }
    }

    public int ColunmIndex
    {
        get
        {
            return colunmIndex;
        }
    }

    public int LinesToSkip
    {
        get
        {
            return linesToSkip;
        }
    }

    protected virtual void Awake()
    {

    }

    protected virtual void Start()
    {

    }

    protected virtual void Update()
    {

    }
}
