// Stand-in of the game server's mailbox actions (not rebuilt): a player's mails are their copy of Data/Player/mail/list.json
// (answers "mail/list") and, by mail id, of Data/Player/mail/detail.json (content and attachment). mail/detail answers one
// mail and marks it read; mail/receive hands the attachments of unreceived mails to the player's items ("player/item"),
// mail/receiveall those of every mail; mail/delete keeps the mails as deleted (state 3).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Mail
    {
        const int STATE_NOT_READ = 0;
        const int STATE_READ = 1;
        const int STATE_RECEIVED = 2;
        const int STATE_DELETED = 3;

        static JObject MailList(Player player)
        {
            return (JObject)player.State["mail/list"]["mail_list_data"];
        }

        static JObject MailDetail(Player player, string mailId)
        {
            JObject mail = (JObject)player.State["mail/detail"][mailId];
            if (mail == null || MailList(player)[mailId] == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no mail " + mailId);
            return mail;
        }

        static void SetState(Player player, string mailId, int state)
        {
            MailList(player)[mailId]["state"] = state;
            player.State["mail/detail"][mailId]["state"] = state;
        }

        // body: mail_id. Answers APIClass.Mail_Detail; an unread mail becomes read.
        [Action("mail/detail")]
        static object Detail(Request request)
        {
            Player player = request.NeedPlayer();
            string mailId = request.Get("mail_id");
            JObject mail = MailDetail(player, mailId);
            if ((int)mail["state"] == STATE_NOT_READ)
                SetState(player, mailId, STATE_READ);
            return mail;
        }

        // body: mail_id (array). Answers APIClass.Mail_Receive: the attachments handed over and the mails they came from.
        [Action("mail/receive")]
        static object Receive(Request request)
        {
            Player player = request.NeedPlayer();
            return ReceiveMails(player, MailIds(request));
        }

        // No body. Answers APIClass.Mail_Receiveall: every unreceived mail's attachments handed over, as mail/receive.
        [Action("mail/receiveall")]
        static object ReceiveAll(Request request)
        {
            Player player = request.NeedPlayer();
            return ReceiveMails(player, MailList(player).Properties().Where(mail => (int)mail.Value["state"] != STATE_DELETED).Select(mail => mail.Name).ToList());
        }

        // body: mail_id (array). Answers APIClass.Mail_Delete: the attachments still unreceived are handed over first
        // (as mail/receive), then the mails are kept as deleted (the list leaves them out).
        [Action("mail/delete")]
        static object Delete(Request request)
        {
            Player player = request.NeedPlayer();
            List<string> mailIds = MailIds(request).ToList();
            object answer = ReceiveMails(player, mailIds);
            foreach (string mailId in mailIds)
                SetState(player, mailId, STATE_DELETED);
            return answer;
        }

        static IEnumerable<string> MailIds(Request request)
        {
            JToken ids = request.Body["mail_id"];
            return ids is JArray ? ids.Select(id => id.ToString()) : new[] { request.Get("mail_id") };
        }

        static object ReceiveMails(Player player, IEnumerable<string> mailIds)
        {
            JArray receiveList = new JArray();
            JArray receiveMailId = new JArray();
            foreach (string mailId in mailIds)
            {
                JObject mail = MailDetail(player, mailId);
                if (!(bool)MailList(player)[mailId]["is_attach"] || (int)mail["state"] >= STATE_RECEIVED)
                    continue;
                foreach (JToken attachment in (JArray)mail["attachment"])
                {
                    Wallet.Give(player, (int)attachment["reward_type"], (string)attachment["reward_id"], (int)attachment["quantity"]);
                    receiveList.Add(attachment.DeepClone());
                }
                SetState(player, mailId, STATE_RECEIVED);
                receiveMailId.Add(int.Parse(mailId));
            }
            JObject answer = new JObject();
            answer["receive_list"] = receiveList;
            answer["receive_mail_id"] = receiveMailId;
            return answer;
        }
    }
}
