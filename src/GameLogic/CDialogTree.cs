/*
 * Drives a dialog as a chain of CDialogNode objects: the constructor builds a root node from the
 * outer data's dialog index, and each DoAction call passes a dialog ID to the current node, or to
 * the root when none is current, storing the returned state in mtreeState. When a node hands back
 * a next node, the current node shifts into mPrevNode, the new node becomes current and is
 * appended to mNodes. InsertDialogNode and SetCurrentNode make the same shift from outside.
 * Destroy tears down the tracked nodes and clears the references.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.GameLogic.Xml.Serializer;
namespace Civilization.GameLogic {
    public class CDialogTree {

        protected DCDialogSer _dialogSer;
        /// <summary>
        /// The serializer is fetched lazily and fetched again on each access while the cached one
        /// is null or reports empty data.
        /// </summary>
        public DCDialogSer mdialogSer {
            get {
                if(_dialogSer== null||_dialogSer.DataIsEmpty()) {
                  _dialogSer= API.Serial.GetXmlSerializer<DCDialogSer>(string.Empty);
                }
                return _dialogSer;
            }
        }

        public CDialogNode.CDialogNodeState mtreeState = CDialogNode.CDialogNodeState.Running;


        /// <summary>
        /// Holds each node that became current, in order; the root is appended on every DoAction
        /// call made while no node is current, so entries can repeat.
        /// </summary>
        public List<CDialogNode> mNodes = new List<CDialogNode>();
        public CDialogDataFromOuter mDialogDataFromOuter { get; protected set; } = null;

        public CDialogNode mRootNode { get; protected set; } = null;

        public CDialogNode mCurrentNode { get; protected set; } = null;
        public CDialogNode mPrevNode { get; protected set; } = null;


        public CDialogTree(CDialogDataFromOuter cdialogDataFromOuter) {
            // With null input the root stays null, so every later DoAction call returns Failure.
            if (cdialogDataFromOuter == null) { return; }
            mDialogDataFromOuter = cdialogDataFromOuter;
            mRootNode = CDialogNodeFactory.CreateNode(this,cdialogDataFromOuter.mDialogIndex);
        }

        public void InsertDialogNode(CDialogNode nextDialogNode) {
            if (nextDialogNode == null) {
                return;
            }
            mPrevNode = mCurrentNode;
            mCurrentNode = nextDialogNode;
            mNodes.Add(nextDialogNode);
        }

        /// <summary>
        /// nextDialogNode is filled by the node's own DoAction; only a non-null result advances the
        /// tree, otherwise mCurrentNode is unchanged and stays null if the root was used.
        /// </summary>
        public  CDialogNode.CDialogNodeState  DoAction(int dialogID,ref CDialogNode nextDialogNode) {
            CDialogNode temp = mCurrentNode;
            if (temp == null) {
                temp = mRootNode;
                mNodes.Add(temp);
            }
            if (temp != null) {
                mtreeState = temp.DoAction(dialogID,ref nextDialogNode);
                if (nextDialogNode!=null) {
                    mPrevNode = mCurrentNode;
                    mCurrentNode = nextDialogNode;
                    mNodes.Add(mCurrentNode);
                }
                return mtreeState;
            } else {
                mtreeState = CDialogNode.CDialogNodeState.Failure;
                return mtreeState;
            }
        }

        public void SetCurrentNode(CDialogNode nextDialogNode) {
            if (nextDialogNode!=null) {
                mPrevNode = mCurrentNode;
                mCurrentNode = nextDialogNode;
                mNodes.Add(mCurrentNode);
            }
        }

        /// <summary>
        /// Destroys the nodes in mNodes first, then the root, current and previous nodes;
        /// afterwards DoAction returns Failure because the root and current node are null.
        /// </summary>
        public void Destroy() {
            if (mNodes!=null) {
                for (int i = 0; i < mNodes.Count; i++) {
                    if (mNodes[i]!=null) {
                        mNodes[i].Destroy();
                    }
                }
                mNodes.Clear();
            }
            if (mRootNode != null) {
                mRootNode.Destroy();
                mRootNode = null;
            }
            if (mCurrentNode != null) {
                mCurrentNode.Destroy();
                mCurrentNode = null;
            }
            if (mPrevNode!=null) {
                mPrevNode.Destroy();
                mPrevNode = null;
            }
            if (mDialogDataFromOuter != null) {
                mDialogDataFromOuter = null;
            }
        }

    }
}
