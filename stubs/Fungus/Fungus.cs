// Stands in for the Fungus flowchart plugin: a block is a named UnityEvent (its commands' calls) that takes `duration` seconds.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Fungus
{
    [Serializable]
    public class Block
    {
        public string blockName;
        /// <summary>The calls the block's commands make, all at once when it starts.</summary>
        public UnityEvent commands = new UnityEvent();
        /// <summary>How long the commands take, in scaled seconds.</summary>
        public float duration;
    }

    public class Flowchart : MonoBehaviour
    {
        public List<Block> blocks = new List<Block>();

        /// <summary>Stand-in helper for the host: adds a block that makes one call.</summary>
        public Block AddBlock(string name, float duration, UnityAction action)
        {
            var block = new Block { blockName = name, duration = duration };
            if (action != null)
            {
                block.commands.AddListener(action);
            }
            blocks.Add(block);
            return block;
        }

        public Block FindBlock(string blockName) => blocks.Find(b => b.blockName == blockName);

        public bool ExecuteBlock(string blockName)
        {
            Block block = FindBlock(blockName);
            if (block == null)
            {
                UnityEngine.Debug.LogError("Block " + blockName + " does not exist");
                return false;
            }
            return ExecuteBlock(block);
        }

        /// <summary>Runs the commands now and onComplete once the block's duration has passed.</summary>
        public bool ExecuteBlock(Block block, Action onComplete = null)
        {
            if (block == null)
            {
                UnityEngine.Debug.LogError("Block must not be null");
                return false;
            }
            block.commands.Invoke();
            if (onComplete != null)
            {
                if (block.duration > 0f)
                {
                    StartCoroutine(CompleteAfter(block.duration, onComplete));
                }
                else
                {
                    onComplete();
                }
            }
            return true;
        }

        IEnumerator CompleteAfter(float seconds, Action onComplete)
        {
            yield return new WaitForSeconds(seconds);
            onComplete();
        }
    }
}
