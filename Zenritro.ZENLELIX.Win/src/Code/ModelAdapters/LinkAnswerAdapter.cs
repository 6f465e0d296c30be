/*
 * Reorders a task's answers in a repeatable pseudo-random order once the base adaptation has run.
 * A seed built from the testlet Guid and the task id drives System.Random, which draws answers one
 * by one from a copy of the adapted list, so the same testlet and task give the same order.
 */
using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;

using Task = Zenritro.ZENLELIX.Business.ModelCP2.Task;

namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters {
    class LinkAnswerAdapter : AnswerAdapter {
        public override void AdaptIn(Task inTask, TaskWrapper outTask) {
            base.AdaptIn(inTask, outTask);
            RandomizeAnswers(inTask, outTask.Task);
        }

        private static void RandomizeAnswers(Task inTask, Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Task outTask) {
            int seed = GetRandomizationSeed(inTask.TestTask);
            outTask.answers = RandomizeAnswers(outTask.answers, seed);
        }

        // this algorithm is a copy of what is in Flash to maintain a consistent ordering
        private static int GetRandomizationSeed(Zenritro.ZENLELIX.Business.ModelCP2.TestTask tasktest) {
            // Without a test task, task or testlet the seed is 0, so every such task shares one
            // order.
            if (tasktest != null && tasktest.Task != null && tasktest.Testlet != null) {
                int taskId = (int)tasktest.Task.TaskId;
                byte[] testletId = tasktest.Testlet.Guid.ToByteArray();
                // XOR-folds bytes 4–6, 8–10 and 12–14 into bytes 0–2; byte 3 stays as it is, and
                // bytes 7, 11 and 15 are never read.
                for (int i = 0; i < 3; i++) {
                    testletId[i] ^= testletId[i + 4];
                    testletId[i] ^= testletId[i + 8];
                    testletId[i] ^= testletId[i + 12];
                }

                // Reads bytes 0–3 as an int in the machine's byte order before mixing in the task
                // id.
                int testNum = BitConverter.ToInt32(testletId, 0);
                testNum ^= taskId;
                return testNum;
            }
            return 0;
        }

        private static List<Answer> RandomizeAnswers(List<Answer> list, int seed) {
            List<Answer> seedList = new List<Answer>();

            if(list.Count > 0) {
                // first we create a copy of the list so we don't mangle the original
                List<Answer> copy = new List<Answer>(list);
                Random random = new Random(seed);
                // Each pass draws an index below the count still left; for three answers k comes
                // from [0,3), then [0,2), then 0. An empty list yields a new empty list.
                for(int i = copy.Count; i > 0; i--) {
                    int k = random.Next(i);
                    Answer currentAnswer = copy[k];
                    seedList.Add(currentAnswer);
                    copy.Remove(currentAnswer);
                }
            }
            return seedList;
        }
    }
}
